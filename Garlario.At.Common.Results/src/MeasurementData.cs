using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Xml;

namespace Garlario.At.Common.Results
{
	/// <summary>
	/// Sends and Receives measurement data over XML
	/// </summary>
	public class MeasurementData : IMcsSendable, ICloneable
	{		
		/// <summary>
		/// Constructor used during ParseXml
		/// </summary>
		private MeasurementData()
		{
			// Warnings, errors and wells start as empty lists so a parsed object that lacks those
			// elements still serializes without null checks failing.
			Init();
			m_oMeasurementParams = new MeasurementParams();
			m_oWarnings = new ArrayList();
			m_oErrors = new ArrayList();
			m_oWellData = new List<WellData>();
			// Both times start at DateTime.MinValue here; ParseXml overwrites them only if the
			// StartTime or EndTime elements are present.
			m_oStartTime = DateTime.MinValue;
			m_oEndTime = DateTime.MinValue;
		}

		/// <summary>
		/// Creates a new MeasurementData object representing the values 
		/// for a section. A sequence number is generated which is used to
		/// duplicate detection.
		/// </summary>
		/// <param name="oGuid">Used during serialization to generate element names 
		/// for the wellhandler service</param>
		public MeasurementData(Guid oGuid)
		{
			m_oGuid = oGuid;
			// Every public construction draws the next value from the process-wide counter, so two
			// objects built for the same section still get different sequence numbers.
			m_nSequenceNumber = Sequence.GenerateSequenceNumber();

			// Init must run before GetXml, because GetXml writes into the writer and builder
			// created here; the private constructor calls it as well.
			Init();

			m_oMeasurementParams = new MeasurementParams();
			m_oWarnings = new ArrayList();
			m_oErrors = new ArrayList();
			m_oWellData = new List<WellData>();
			// Start time is taken when the object is built, while end time stays at
			// DateTime.MinValue until a caller sets it.
			m_oStartTime = DateTime.Now;
			m_oEndTime = DateTime.MinValue;
		}

		/// <summary>
		/// Reset stream 
		/// </summary>
		private void Init()
		{
			// The writer buffers into m_oContent; GetXml calls this first, so each call starts over.
			m_oWriterSettings = new XmlWriterSettings();
			m_oWriterSettings.Indent = true;
			// Fragment conformance lets the writer emit the MeasurementData element without an XML
			// declaration or a document root check.
			m_oWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;
			m_oWriterSettings.Encoding = Encoding.UTF8;

			// 100 is only the starting capacity; the builder grows as elements are written.
			m_oContent = new StringBuilder(100);

			m_oXmlWriter = XmlWriter.Create(m_oContent, m_oWriterSettings);
		}

		/// <summary>
		/// Create an identical copy of this CMeasurementData class
		/// </summary>
		public Object Clone()
		{
			// The clone uses the private constructor and then calls Init so it gets its own writer
			// and buffer rather than sharing this object's.
			MeasurementData oMeasurementData = new MeasurementData();
			oMeasurementData.Init();
			oMeasurementData.m_oGuid = new Guid(this.m_oGuid.ToByteArray());
			oMeasurementData.m_nCycles = this.m_nCycles;
			oMeasurementData.m_nID = this.m_nID;
			oMeasurementData.m_nNumber = this.m_nNumber;
			// The sequence number is copied, not regenerated, so a clone keeps the
			// duplicate-detection identity of its source.
			oMeasurementData.m_nSequenceNumber = this.m_nSequenceNumber;
			oMeasurementData.m_nTemperatur = this.m_nTemperatur;
			oMeasurementData.m_sLabel = this.m_sLabel;
			oMeasurementData.m_sUnit = this.m_sUnit;
			oMeasurementData.m_oStartTime = new DateTime(this.m_oStartTime.Ticks);
			oMeasurementData.m_oEndTime = new DateTime(this.m_oEndTime.Ticks);
			// ArrayList and List copies are shallow: the clone has its own lists, but the WellData
			// objects and strings inside are the same references.
			oMeasurementData.m_oErrors = new ArrayList(this.m_oErrors);
			oMeasurementData.m_oWarnings = new ArrayList(this.m_oWarnings);
			oMeasurementData.m_oWellData = new List<WellData>(this.m_oWellData);
			// MeasParams is cloned through MeasurementParams.Clone, which also copies only the
			// list, so MeasurementParam objects are shared with the source. A null MeasParams here
			// throws.
			oMeasurementData.m_oMeasurementParams = (MeasurementParams)this.m_oMeasurementParams.Clone();
			return oMeasurementData;
		}

		/// <summary>
		/// Identifies the parameters of one measurement. PREP is the migration
		/// from MACSm. The IDs are only unique during one run.
		/// Every well of one section has the same ID.
		/// </summary>
		public System.Guid Guid
		{
			get { return m_oGuid; }
			set { m_oGuid = value; }
		}
		
			/// <summary>
		/// Identifies the parameters of one measurement. PREP is the migration
		/// from MACSm. The IDs are only unique during one run.
		/// Every well of one section has the same ID.
		/// </summary>
		public int ID
		{
			get { return m_nID; }
			set { m_nID = value; }
		}

		/// <summary>
		/// Temperature when section is executed
		/// </summary>
		public int Temperature
		{
			get { return m_nTemperatur; }
			set { m_nTemperatur = value; }
		}

		/// <summary>
		/// Usually a counter which starts at 1.
		/// Inclusive is possible to identify with value 0 non real measurement
		/// dispenser-only.
		/// </summary>
		public uint Number
		{
			get { return m_nNumber; }
			set { m_nNumber = value; }
		}

		/// <summary>
		/// Short Label of the section 
		/// </summary>
		public string Label
		{
			get { return m_sLabel; }
			set { m_sLabel = value; }
		}

		/// <summary>
		/// Start time (DateTime.Now) when endpoint measurement for section
		/// was created.
		/// </summary>
		public DateTime StartTime
		{
			get { return m_oStartTime; }
			set { m_oStartTime = value; }
		}

		/// <summary>
		/// End time (DateTime.Now) when endpoint measurement for section was created
		/// </summary>
		public DateTime EndTime
		{
			get { return m_oEndTime; }
			set { m_oEndTime = value; }
		}

		/// <summary>
		/// Warnings which occured det during measurement
		/// </summary>
		public ArrayList Warnings
		{
			get { return m_oWarnings; }
			set { m_oWarnings = value; }
		}

		/// <summary>
		/// Errors which occured det during measurement
		/// </summary>
		public ArrayList Errors
		{
			get { return m_oErrors; }
			set { m_oErrors = value; }
		}

		/// <summary>
		/// Result well of one section. 
		/// </summary>
		public List<WellData> WellData
		{
			get { return m_oWellData; }
			set { m_oWellData = value; }
		}

		/// <summary>
		/// Fixed or minimum number of cycles
		/// </summary>
		public int Cycles
		{
			get { return m_nCycles; }
			set { m_nCycles = value; }
		}

		/// <summary>
		/// The unit of the valdata (wells).
		/// </summary>
		public string Unit
		{
			get { return m_sUnit; }
			set { m_sUnit = value; }
		}

		/// <summary>
		/// List of measurement params. Depending on activated driver. Corresponds
		/// to GetSectionParameterValue
		/// </summary>
		public MeasurementParams MeasParams
		{
			get { return m_oMeasurementParams; }
			set { m_oMeasurementParams = value; }
		}

		/// <summary>
		/// The number is a counter which is encounted when the endpoint
		/// measurement is transferred.
		/// </summary>
		public ulong SequenceNumber
		{
			get { return m_nSequenceNumber; }
			set { m_nSequenceNumber = value; }
		}
		
		public string GetXml()
		{            
			// Each call starts a new buffer, so it returns a single MeasurementData element.
			Init();
			GetXml(m_oXmlWriter, m_oGuid);
			// Flush is needed before reading the builder; without it buffered output from the
			// writer may not yet be in m_oContent.
			m_oXmlWriter.Flush();

			return m_oContent.ToString();
		}

		/// <summary>
		/// This overload writes no Guid attribute, so a parse of its output leaves Guid at
		/// Guid.Empty.
		/// </summary>
		public void GetXml(System.Xml.XmlWriter oWriter)
		{	
			oWriter.WriteStartElement(m_sTagMeasurementData);
			GetSubXml(oWriter);
			oWriter.WriteEndElement();
		}

		public void GetXml(System.Xml.XmlWriter oWriter, System.Guid oGuid)
		{
			oWriter.WriteStartElement(m_sTagMeasurementData);
 			
			// The Guid attribute must be written before GetSubXml, which adds the ID attribute;
			// attributes have to come before any child element.
			oWriter.WriteAttributeString(m_sTagGuid, XmlConvert.ToString(oGuid));
			
			GetSubXml(oWriter);
			oWriter.WriteEndElement();
		}
		
		/// <summary>
		/// Write element to XmlWriter
		/// </summary>
		private void GetSubXml(XmlWriter oWriter)
		{
			// ID is written as an attribute and must stay first in this method, since the sequence
			// element that follows closes the start tag.
			oWriter.WriteAttributeString(m_sTagID, XmlConvert.ToString(m_nID));
			// The sequence number lets a receiver spot the same section arriving twice.
			oWriter.WriteElementString(m_sTagSequence, XmlConvert.ToString(m_nSequenceNumber));

			// MeasParams is written unconditionally, so a null MeasParams set through the property
			// throws here.
			m_oMeasurementParams.GetXml(oWriter);

			oWriter.WriteElementString(m_sTagTemp, XmlConvert.ToString(m_nTemperatur));
			oWriter.WriteElementString(m_sTagNumber, XmlConvert.ToString(m_nNumber));
			oWriter.WriteElementString(m_sTagLabel, m_sLabel);
			oWriter.WriteElementString(m_sTagCycles, XmlConvert.ToString(m_nCycles));
			oWriter.WriteElementString(m_sTagUnit, m_sUnit);
			// Times are written as UTC and read back in ParseXml as local time, so a round trip
			// keeps the same instant in the reader's local zone. DateTime.MinValue, the unset end
			// time, is written as it stands.
			oWriter.WriteElementString(m_sTagStartTime, XmlConvert.ToString(m_oStartTime, XmlDateTimeSerializationMode.Utc));
			oWriter.WriteElementString(m_sTagEndTime, XmlConvert.ToString(m_oEndTime, XmlDateTimeSerializationMode.Utc));

			oWriter.WriteStartElement(m_sTagWarnings);
			if (m_oWarnings != null)
			{
				for (int i = 0; i < m_oWarnings.Count; i++)
				{
					oWriter.WriteStartElement(m_sTagWarning);
					// Each warning goes in its own element with an attribute named by its index,
					// for example the third warning is attribute W2. The cast requires every entry
					// to be a string.
					oWriter.WriteAttributeString("W" + XmlConvert.ToString(i), (string)m_oWarnings[i]);
					oWriter.WriteEndElement();
				}
			}
			oWriter.WriteEndElement();

			oWriter.WriteStartElement(m_sTagErrors);
			if (m_oErrors != null)
			{
				for (int i = 0; i < m_oErrors.Count; i++)
				{
					oWriter.WriteStartElement(m_sTagError);
					// Errors follow the same scheme as warnings with an E prefix, for example E0
					// for the first error.
					oWriter.WriteAttributeString("E" + XmlConvert.ToString(i), (string)m_oErrors[i]);
					oWriter.WriteEndElement();
				}
			}
			oWriter.WriteEndElement();


			// The Wells element is always written, even when the list is null or empty, so readers
			// can rely on it being present.
			oWriter.WriteStartElement(m_sTagWells);
			if (m_oWellData != null)
			{
				for (int i = 0; i < m_oWellData.Count; i++)
				{
					WellData oTmpWellData = (WellData)m_oWellData[i];
					// Null entries in the well list are skipped silently rather than written as
					// empty elements.
					if (oTmpWellData != null)
						oTmpWellData.GetXml(oWriter);
				}
			}
			oWriter.WriteEndElement();	
		}

		/// <summary>
		/// Read XML
		/// </summary>
		public static MeasurementData ParseXml(System.String sXml)
		{
			MeasurementData oMeasurementData = new MeasurementData();

			// Null or empty input returns an object with default values rather than throwing.
			if (!(string.IsNullOrEmpty(sXml)))
			{
				// XmlNodeType.Element parses the string as a fragment, so the text returned by
				// GetXml can be fed back directly.
				XmlTextReader oXmlTextReader = new XmlTextReader(sXml, XmlNodeType.Element, null);
				// DTD processing is prohibited, so input containing a DOCTYPE makes the reader
				// throw instead of expanding entities.
				oXmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
				bool bPositioned = false;
				while (bPositioned || oXmlTextReader.Read())
				{
					bPositioned = false;
					string sNodeName = oXmlTextReader.Name;
					// End elements and whitespace nodes have empty names and are skipped.
					if (sNodeName.Length == 0)
						continue;

					// ID and Guid are read only from attributes of the MeasurementData element;
					// the loop visits each attribute in turn.
					if (sNodeName == MeasurementData.m_sTagMeasurementData && oXmlTextReader.HasAttributes)
					{
						while (oXmlTextReader.MoveToNextAttribute())
						{
							if (oXmlTextReader.Name == m_sTagID)
							{
								// XmlConvert throws FormatException or OverflowException on
								// malformed numbers, so one bad field aborts the whole parse.
								oMeasurementData.ID = XmlConvert.ToInt32(oXmlTextReader.Value);
							}
							else if (oXmlTextReader.Name == m_sTagGuid)
							{
								oMeasurementData.Guid = XmlConvert.ToGuid(oXmlTextReader.Value);
							}
						}
					}
					else if (oXmlTextReader.Name == m_sTagSequence)
					{
						// ReadString consumes the element text, so the following Read moves past
						// this element.
						oMeasurementData.SequenceNumber = XmlConvert.ToUInt64(oXmlTextReader.ReadString());
					}
					else if (oXmlTextReader.Name == MeasurementParams.m_sTagMeasParams)
					{
						// ReadInnerXml returns only the content of MeasParams, without the
						// enclosing tag, and moves past the whole element onto the next node, which
						// the loop then handles without another Read.
						string sMeasParams = oXmlTextReader.ReadInnerXml();
						// An empty MeasParams element keeps the MeasurementParams instance created
						// by default, not null.
						if (sMeasParams != string.Empty)
							oMeasurementData.MeasParams = MeasurementParams.ParseXml(sMeasParams);
						bPositioned = true;
					}
					else if (oXmlTextReader.Name == m_sTagTemp)
					{
						oMeasurementData.Temperature = XmlConvert.ToInt32(oXmlTextReader.ReadString());
					}
					else if (oXmlTextReader.Name == m_sTagNumber)
					{
						oMeasurementData.Number = XmlConvert.ToUInt32(oXmlTextReader.ReadString());
					}
					else if (oXmlTextReader.Name == m_sTagLabel)
					{
						oMeasurementData.Label = oXmlTextReader.ReadString();
					}
					else if (oXmlTextReader.Name == m_sTagCycles)
					{
						oMeasurementData.Cycles = XmlConvert.ToInt32(oXmlTextReader.ReadString());
					}
					else if (oXmlTextReader.Name == m_sTagUnit)
					{
						oMeasurementData.Unit = oXmlTextReader.ReadString();
					}
					else if (oXmlTextReader.Name == m_sTagStartTime)
					{
						// Local mode converts the UTC value written by GetSubXml back into local
						// time.
						oMeasurementData.StartTime = XmlConvert.ToDateTime(oXmlTextReader.ReadString(), XmlDateTimeSerializationMode.Local);
					}
					else if (oXmlTextReader.Name == m_sTagEndTime)
					{
						oMeasurementData.EndTime = XmlConvert.ToDateTime(oXmlTextReader.ReadString(), XmlDateTimeSerializationMode.Local);
					}
					else if (oXmlTextReader.Name == m_sTagWarning && oXmlTextReader.HasAttributes)
					{
						while (oXmlTextReader.MoveToNextAttribute())
							oMeasurementData.Warnings.Add(oXmlTextReader.Value);
					}
					else if (oXmlTextReader.Name == m_sTagError && oXmlTextReader.HasAttributes)
					{
						while (oXmlTextReader.MoveToNextAttribute())
							oMeasurementData.Errors.Add(oXmlTextReader.Value);
					}
					else if (oXmlTextReader.Name == m_sTagWells)
					{
					}
				}
			}
			
				return oMeasurementData;
		}

		//-- Private attributes --//
		/// <summary>
		/// Write out
		/// </summary>
		private System.Xml.XmlWriter m_oXmlWriter;

		/// <summary>
		/// Settings of XmlWriter
		/// </summary>
		private System.Xml.XmlWriterSettings m_oWriterSettings;

		/// <summary>
		/// Internal data container
		/// </summary>
		private System.Text.StringBuilder m_oContent;

		/// <summary>
		/// Identifies one measurement section of all wells
		/// </summary>
		private System.Guid m_oGuid;

		/// <summary>
		/// List of measurement params. Corresponds to GetSectionParameterValue
		/// </summary>
		private MeasurementParams m_oMeasurementParams;

		/// <summary>
		/// Temperature of section. Zero means no temperature
		/// </summary>
		private int m_nTemperatur;

		/// <summary>
		/// Repeat counter of measurement. While zero no measurement was created
		/// </summary>
		private uint m_nNumber;

		/// <summary>
		/// Current label
		/// </summary>
		private string m_sLabel;		
		
		/// <summary>
		/// Section measurement start time from <see cref="WellData"/> collection: DateTime.Now
		/// </summary>
		private DateTime m_oStartTime;

		/// <summary>
		/// Section measurement end time from <see cref="WellData"/> collection: DateTime.Now
		/// </summary>
		private DateTime m_oEndTime;

		/// <summary>
		/// Warnings which occured during executing the section. For example precooling.
		/// </summary>
		private ArrayList m_oWarnings;

		/// <summary>
		/// Errors which occured during executing the section. 
		/// </summary>
		private ArrayList m_oErrors;

		/// <summary>
		/// Measured values from the activated driver. Corresponds to GetCellValue.
		/// </summary>
		private List<WellData> m_oWellData;

		/// <summary>
		/// Fixed or minimum number of cycles
		/// </summary>
		private int m_nCycles;

		/// <summary>
		/// Section ID, written as an attribute and used by drivers to match parameters; it is only
		/// unique within one run.
		/// </summary>
		private int m_nID;

		/// <summary>
		/// The unit of the valdata (wells).
		/// </summary>
		private string m_sUnit = "";

		/// <summary>
		/// For internal purposes the number, which is generated by <see cref="Sequence.GenerateSequenceNumber"/>
		/// </summary>
		private ulong m_nSequenceNumber = 0;

		//-- XML tags --//
		public const string m_sTagMeasurementData = "MeasurementData";
		/// <summary>
		/// These tag names are the wire format shared by GetSubXml and ParseXml; renaming one
		/// breaks reading of XML written before the change.
		/// </summary>
		public const string m_sTagGuid = "Guid";
		public const string m_sTagTemp = "Temperature";
		public const string m_sTagNumber = "Number";
		public const string m_sTagLabel = "Label";
		public const string m_sTagStartTime = "StartTime";
		public const string m_sTagEndTime = "EndTime";
		public const string m_sTagWarnings = "Warnings";
		public const string m_sTagWarning = "Warning";
		public const string m_sTagErrors = "Errors";
		public const string m_sTagError = "Error";
		public const string m_sTagWells = "Wells";
		public const string m_sTagCycles = "Cycles";
		public const string m_sTagUnit = "Unit";
		public const string m_sTagID = "ID";
		/// <summary>
		/// The sequence element uses the short tag Seq rather than the property name.
		/// </summary>
		public const string m_sTagSequence = "Seq";
	}
}
