using System.Xml;

namespace Garlario.At.Common.Results
{
	/// <summary>  
	/// This class stores the barcode information of a specific labware
	/// </summary>
	public class Labware
	{
		#region - General returned string tags -

		/// <summary>Begin of labware XML string (&lt;Labware&gt)</summary>
		public const string m_sTagLabware = "Labware";

		/// <summary>Barcode tag (&lt;Barcode&gt;barcode&lt;/Barcode&gt;)</summary>
		public const string m_sTagBarcode = "Barcode";

		/// <summary>Plate name tag (&lt;Plate&gt;plate name&lt;/Plate&gt;)</summary>
		public const string m_sTagPlateName = "Plate";

		#endregion //general string tags

		#region - Private member variables -

		private string m_sBarcode;
		private string m_sPlateName;

		#endregion //Private member variables

		#region - Constructors -

		/// <summary>
		/// This method initializes an object of this class without barcode and plate name
		/// </summary>
		public Labware()
		{
		}

		/// <summary>
		/// This method initializes an instance of this class with the given barcode and plate name
		/// </summary>
		/// <param name="sBarcode">Barcode as string</param> 
		/// <param name="sPlateName">Plate name as string</param> 
		public Labware(string sBarcode, string sPlateName)
		{
			m_sBarcode = sBarcode;
			m_sPlateName = sPlateName;
		}

		#endregion //Constructors

		#region - Public members -

		/// <summary>
		/// This property returns or sets the barcode of the labware
		/// </summary>
		public string Barcode
		{
			get { return m_sBarcode; }
			set { m_sBarcode = value; }
		}

		/// <summary>
		/// This property returns or sets the plate name of the labware
		/// </summary>
		public string PlateName
		{
			get { return m_sPlateName; }
			set { m_sPlateName = value; }
		}

		/// <summary>
		/// Returns the xml representation of the barcode and the plate name
		/// </summary>
		/// <param name="oWriter">The XmlWriter used for constructing the xml sting</param>
		public void GetXml(XmlWriter oWriter)
		{			
			// Plate comes before Barcode here, but ParseXml accepts either order.
			oWriter.WriteStartElement(m_sTagLabware);
			oWriter.WriteElementString(m_sTagPlateName,m_sPlateName);
			oWriter.WriteElementString(m_sTagBarcode, m_sBarcode);
			oWriter.WriteEndElement();
		}

		#endregion

		#region - Static methods -

		/// <summary>
		/// Returns a new instance of this class created by parsing and interpreting the given
		/// xml string representation (opposite of GetXml)
		/// </summary>
		/// <param name="sXml">The string containing the correctly formatted xml representation of the labware</param>
		/// <returns>The new labware instance</returns>
		public static Labware ParseXml(string sXml)
		{
			// Starts empty, so a missing Plate or Barcode element leaves that property null.
			Labware loTimeStamp = new Labware();

			// Parses the string as an element fragment with no parser context.
			XmlTextReader loReader = new XmlTextReader(sXml, XmlNodeType.Element, null);
			// Clearing the resolver keeps the reader from fetching external entities or DTDs named
			// in the input.
			loReader.XmlResolver = null;

			while (loReader.Read())
			{
				// Text and whitespace nodes have an empty Name and are skipped.
				if (loReader.Name.Length == 0) continue;

				// ReadString leaves the reader on the matching end tag, which has the same Name;
				// the second test below does not match it, so nothing is read twice. Element order
				// does not matter.
				if (loReader.Name == m_sTagPlateName)
				{
					// A plate name written as null by GetXml comes back as an empty string, not
					// null.
					loTimeStamp.m_sPlateName = loReader.ReadString();
				}

				if (loReader.Name == m_sTagBarcode)
				{
					loTimeStamp.m_sBarcode = loReader.ReadString();
				}
			}

			return loTimeStamp;
		}

		#endregion //Static methods
	}
}
