using System;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

namespace Garlario.At.Common.Results
{
    using Garlario.At.Common.Results.Configuration;

	/// <summary>
	/// This class defines a name-key-unit-value triple representing a
	/// single measurement parameter.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class MeasurementParam : IMeasurementParam
	{
		/// <summary>
		/// Available keys
		/// </summary>
		public class Keys
		{
			/// <summary>
			/// The given string is a gain value
			/// </summary>
			public const string GAIN = "Gain";
			/// <summary>
			/// The given string is (also) a warning
			/// </summary>
			public const string WARNING = "Warning";

			/// <summary>
			/// g-factor value
			/// </summary>
			public const string GFACTOR = "GFactor";

			/// <summary>
			/// z-position value
			/// </summary>
			public const string ZPOSITION = "ZPos";

			/// <summary>
			/// A descriptive text:
			///		Measurement, description of blank value
			/// </summary>
			public const string LEGEND_MEAS_BLANK = "Legend_Meas_Blank";

			/// <summary>
			/// A descriptive text:
			///		g-factor, description of blank value
			/// </summary>
			public const string LEGEND_GFACTOR_BLANK = "Legend_GFactor_Blank";

			/// <summary>
			/// A descriptive text:
			///		g-factor, description of reference value
			/// </summary>
			public const string LEGEND_GFACTOR_REF = "Legend_GFactor_Ref";

			/// <summary>
			/// A descriptive text:
			///		Measurement and g-factor, description of blank value
			/// </summary>
			public const string LEGEND_MEAS_AND_GFACTOR_BLANK = "Legend_Meas_And_GFactor_Blank";
			/// <summary>
			/// A descriptive text:
			///		Luminscence, description of possibly used attenuators
			/// </summary>
			public const string LEGEND_LUMI_AUTO_ATT = "Legend_Lumi_Auto_Att";
			/// <summary>
			/// description of barcode
			/// </summary>
			public const string BARCODE = "Barcode";
			/// <summary>
			/// description of Mirror in Absorbance/Fluorescence plot
			/// </summary>
			public const string MIRROR = "Mirror";

			/// <summary>
			/// description of Measurement mode in Absorbance/Fluorescence plot
			/// </summary>
			public const string MODE = "Mode";

			/// <summary>
			/// description of Measurement mode in Luminescence plot
			/// </summary>
			public const string LUMIMODE = "LumiMode";
			/// <summary>
			/// description of first filter
			/// </summary>
			public const string FILTER_1 = "Filter 1";

			/// <summary>
			/// description of low gain
			/// </summary>
			public const string LOW_GAIN = "Low_Gain";

			/// <summary>
			/// description of high gain
			/// </summary>
			public const string HIGH_GAIN = "High_Gain";
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private MeasurementParam() { }

		/// <summary>
		/// Constructor with a specified name
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		public MeasurementParam(System.String sName)
		{
			// Unset fields stay null; GetXml still writes them as attributes.
			m_sName = sName;
		}

		/// <summary>
		/// Constructor with a specified name
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="nLevel">Level of this parameter</param>
		public MeasurementParam(System.String sName, int nLevel)
		{
			m_sName = sName;
			m_nLevel = nLevel;
		}

		/// <summary>
		/// Constructor with a specified name and value
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="sValue">Value to be given to this parameter</param>
		public MeasurementParam(System.String sName, System.String sValue)
		{
			m_sName = sName;
			m_sValue = sValue;
		}

		/// <summary>
		/// Constructor with a specified name and value
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="sValue">Value to be given to this parameter</param>
		/// <param name="nLevel">Level of this parameter</param>
		public MeasurementParam(System.String sName, System.String sValue, int nLevel)
		{
			m_sName = sName;
			m_sValue = sValue;
			m_nLevel = nLevel;
		}

		/// <summary>
		/// Constructor with a specified name, value and unit
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="sValue">Value to be given to this parameter</param>
		/// <param name="sUnit">Unit to be given to this parameter</param>
		public MeasurementParam(System.String sName, System.String sValue, System.String sUnit)
		{
			m_sName = sName;
			m_sValue = sValue;
			m_sUnit = sUnit;
		}

		/// <summary>
		/// Constructor with a specified name, value and unit
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="sValue">Value to be given to this parameter</param>
		/// <param name="sUnit">Unit to be given to this parameter</param>
		/// <param name="nLevel">Level of this parameter</param>
		public MeasurementParam(System.String sName, System.String sValue, System.String sUnit, int nLevel)
		{
			m_sName = sName;
			m_sValue = sValue;
			m_sUnit = sUnit;
			m_nLevel = nLevel;
		}

		/// <summary>
		/// Constructor with a specified name, value, unit and key
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="sValue">Value to be given to this parameter</param>
		/// <param name="sUnit">Unit to be given to this parameter</param>
		/// <param name="sKey">Key to be given to this parameter, use one of the enum values</param>
		public MeasurementParam(System.String sName, System.String sValue, System.String sUnit, System.String sKey)
		{
			m_sName = sName;
			m_sValue = sValue;
			m_sUnit = sUnit;
			m_sKey = sKey;
		}

		/// <summary>
		/// Constructor with a specified name, value, unit and key
		/// </summary>
		/// <param name="sName">Name to be given to this parameter</param>
		/// <param name="sValue">Value to be given to this parameter</param>
		/// <param name="sUnit">Unit to be given to this parameter</param>
		/// <param name="sKey">Key to be given to this parameter, use one of the enum values</param>
		/// <param name="nLevel">Level of this parameter.</param>
		public MeasurementParam(System.String sName, System.String sValue, System.String sUnit, System.String sKey, int nLevel)
		{
			m_sName = sName;
			m_sValue = sValue;
			m_sUnit = sUnit;
			m_sKey = sKey;
			m_nLevel = nLevel;
		}

		#region IPrintParam Interface
		/// <summary>
		/// Return the name of this parameter
		/// </summary>
		public System.String Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		/// <summary>
		/// Return the value of this parameter, this is supposed to have a textual representation
		/// </summary>
		public System.String Value
		{
			get { return m_sValue; }
			set { m_sValue = value; }
		}

		/// <summary>
		/// Return the unit of this parameter, this is supposed to have a textual representation
		/// </summary>
		public System.String Unit
		{
			get { return m_sUnit; }
			set { m_sUnit = value; }
		}

		/// <summary>
		/// Returns the key of this parameter, the key shall be one of the predefined Keys
		/// </summary>
		public System.String Key
		{
			get { return m_sKey; }
			set { m_sKey = value; }
		}

		/// <summary>
		/// Returns the level of this parameter
		/// 
		/// Zero per default
		/// </summary>
		public int Level
		{
			get { return m_nLevel; }
			set { m_nLevel = value; }
		}

		/// <summary>
		/// Write collection to XmlWriter
		/// </summary>
		public void GetXml(System.Xml.XmlWriter oWriter)
		{
			oWriter.WriteStartElement(m_sTagMeasParam);

			// All four attributes are written even when null; the writer produces them with an
			// empty value, so null and empty cannot be told apart after a round trip.
			oWriter.WriteAttributeString(m_sTagName, m_sName);
			oWriter.WriteAttributeString(m_sTagValue, m_sValue);
			oWriter.WriteAttributeString(m_sTagUnit, m_sUnit);
			// Level is not serialized, so a parsed parameter always has level 0.
			oWriter.WriteAttributeString(m_sTagKey, m_sKey);

			oWriter.WriteEndElement();
		}

		/// <summary>
		/// Read XML Element
		/// </summary>
		public static MeasurementParam ParseXml(System.String sXml)
		{
			// The private constructor leaves every field null, so attributes missing from the XML
			// stay null.
			MeasurementParam oMeasurementParam = new MeasurementParam();

			if (sXml != null && sXml != string.Empty)
			{
				XmlTextReader oXmlTextReader = new XmlTextReader(sXml, XmlNodeType.Element, null);
				oXmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
				// MoveToContent places the reader on the MeasParam element so MoveToNextAttribute
				// walks its attributes.
				oXmlTextReader.MoveToContent();
				// Unknown attributes are ignored; only Name, Value, Unit and Key are taken.
				while (oXmlTextReader.MoveToNextAttribute())
				{
					string sNodeName = oXmlTextReader.Name;
					if (sNodeName.Length == 0)
						continue;

					if (sNodeName == m_sTagName)
					{
						oMeasurementParam.Name = oXmlTextReader.Value;
					}
					else if (sNodeName == m_sTagValue)
					{
						oMeasurementParam.Value = oXmlTextReader.Value;
					}
					else if (sNodeName == m_sTagUnit)
					{
						oMeasurementParam.Unit = oXmlTextReader.Value;
					}
					else if (sNodeName == m_sTagKey)
					{
						oMeasurementParam.Key = oXmlTextReader.Value;
					}
				}
			}
			return oMeasurementParam;
		} 
		#endregion
		
		/// <summary>
		/// Retrieves a (possibly) translated mirror configuration
		/// </summary>
		/// <param name="sMirror"></param>
		public static string GetMirrorFriendlyName(string sMirror)
		{
			string sResult;
			// Known mirror codes map to localized text; any other value, including null, is
			// returned as given.
			switch (sMirror)
			{
				case "AUTOMATIC": sResult = MeasurementDataOutputLocalization.Mirror_Automatic; break;
				case "50": sResult = MeasurementDataOutputLocalization.Mirror_50_Percent; break;
				case "FLUORESCIN": sResult = MeasurementDataOutputLocalization.Mirror_Dichroic_510; break;
				case "CY3": sResult = MeasurementDataOutputLocalization.Mirror_Dichroic_560; break;
				case "CY5": sResult = MeasurementDataOutputLocalization.Mirror_Dichroic_630; break;
				case "DICHROIC_1": sResult = MeasurementDataOutputLocalization.Mirror_UserDichroic_1; break;
				case "DICHROIC_2": sResult = MeasurementDataOutputLocalization.Mirror_UserDichroic_2; break;
                default: sResult = sMirror; break;
			}

			return sResult;
		}

		#region Members
		/// <summary>
		/// Name of the parameter
		/// </summary>
		private string m_sName;
		/// <summary>
		/// Value as given by source
		/// </summary>
		private string m_sValue;
		/// <summary>
		/// Unit as given by source
		/// </summary>
		private string m_sUnit;
		/// <summary>
		/// Key, use one of the Keys' constants only
		/// </summary>
		private string m_sKey;
		/// <summary>
		/// Level, zero per default
		/// </summary>
		private int m_nLevel = 0;
		/// <summary>
		/// Const for MeasurementParam
		/// </summary>
		public const string m_sTagMeasParam = "MeasParam";
		/// <summary>
		/// Const for Name
		/// </summary>
		public const string m_sTagName = "Name";
		/// <summary>
		/// Const for Value
		/// </summary>
		public const string m_sTagValue = "Value";
		/// <summary>
		/// Const for Unit
		/// </summary>
		public const string m_sTagUnit = "Unit";
		/// <summary>
		/// Const for Key
		/// </summary>
		public const string m_sTagKey = "Key";
		#endregion
	}	
}
