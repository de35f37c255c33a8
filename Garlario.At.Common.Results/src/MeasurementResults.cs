/*
 * Holds one measurement result's header fields, its labware and its measurement data, and converts
 * them to and from a single XML element. Writing goes through GetXml, which wraps GetSubXml in the
 * root element; GetSubXml emits the header elements, lets Labware write its part and nests
 * MeasurementData inside the MeasurementDatas element. ParseXml walks the same tag names with a
 * forward-only reader and hands the Labware and MeasurementDatas subtrees to those types' parsers.
 * Clone builds an independent copy including a cloned MeasurementData, and the static HostName
 * caches a machine name on first use.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Security;
using System.Net.Sockets;

namespace Garlario.At.Common.Results
{
  /// <summary>
  /// Stores mesurement results.
  /// </summary>
  public class MeasurementResults : IMcsSendable, ICloneable
  {
    #region Constants

    /// <summary>
    /// These element and attribute names are shared by GetSubXml and ParseXml. Renaming one changes
    /// both the written form and what the parser recognises, so text written with the old name no
    /// longer fills that field.
    /// </summary>
    public const string m_sTagMeasurementResult = "MeasurementResult";
    public const string m_sTagGuid = "Guid";
    public const string m_sTagLabware = "Labware";
    public const string m_sTagInitiator = "Initiator";
    public const string m_sTagDescription = "Description";
    public const string m_sTagVersionInfo = "VersionInfo";
    public const string m_sTagDevice = "Device";
    public const string m_sTagSerialNumber = "SerialNumber";
    public const string m_sTagDateTime = "DateTime";
    public const string m_sTagMeasurementDatas = "MeasurementDatas";
    public const string m_sTagSystemName = "System";
    public const string m_sTagSequence = "Seq";

    #endregion

    #region Attributes

    /// <summary>
    /// Static, so one cached name serves all instances for the life of the process.
    /// </summary>
    private static string s_hostName;

    // toolkit member
    private XmlWriter m_oXmlWriter;

    private XmlWriterSettings m_oWriterSettings;

    private StringBuilder m_oContent;

    private Guid m_oGuid;
    private Labware m_oLabware;
    private string m_sInitiator;
    private string m_sDescription;
    private string m_sVersionInfo;
    private string m_sDevice;
    private string m_sSerialNumber;
    private DateTime m_oDateTime;
    private string m_sSystemName;
    private MeasurementData m_oMeasurementData;

    /// <summary>
    /// Stays 0 for instances from the parameterless constructor until it is set or parsed from a
    /// Seq element.
    /// </summary>
    ulong m_nSequenceNumber = 0;
    #endregion

    #region Constructor
    /// <summary>
    /// Leaves the writer and MeasurementData unset; calling GetXml() on an instance from here
    /// throws until MeasurementData is assigned. ParseXml and Clone start from this constructor.
    /// </summary>
    public MeasurementResults()
    {
      // Labware is always created, so PlateName and PlateBarcode do not hit a null Labware on a
      // fresh instance.
      m_oLabware = new Labware();
    }

    public MeasurementResults(Guid oGuid)
    {
      m_oGuid = oGuid;
      // Only this constructor draws a sequence number; Clone copies it and ParseXml reads it, so a
      // clone carries the same number as its source.
      m_nSequenceNumber = Sequence.GenerateSequenceNumber();
      Init();
      m_oMeasurementData = new MeasurementData(m_oGuid);
      m_oLabware = new Labware();
    }

    private void Init()
    {
      // No XML declaration is emitted and indentation is on. Document conformance requires exactly
      // one root element, which GetXml(XmlWriter, Guid) supplies.
      m_oWriterSettings = new XmlWriterSettings();
      m_oWriterSettings.Encoding = Encoding.UTF8;
      m_oWriterSettings.Indent = true;
      m_oWriterSettings.ConformanceLevel = ConformanceLevel.Document;
      m_oWriterSettings.OmitXmlDeclaration = true;

      m_oContent = new StringBuilder(1000);
      // Each call replaces both the buffer and the writer, so text written earlier through the old
      // writer is no longer reachable from this instance.
      m_oXmlWriter = XmlWriter.Create(m_oContent, m_oWriterSettings);
    }

    /// <summary>
    /// Creates a deep copy of MeasurementResults.
    /// E.g. MeasurementData, which contain references on MeasurementResults like Labware, 
    /// needs to be part of the copy/clone, therefore "ICloneable" is used.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      MeasurementResults retValue = new MeasurementResults();
      retValue.Init();
      retValue.m_nSequenceNumber = m_nSequenceNumber;
      retValue.m_oDateTime = new DateTime(m_oDateTime.Ticks);
      retValue.m_oGuid = new Guid(m_oGuid.ToByteArray());
      retValue.m_oLabware = new Labware(m_oLabware.Barcode, m_oLabware.PlateName); // copy by value
      // Throws NullReferenceException when MeasurementData is unset, as on an instance from the
      // parameterless constructor or from ParseXml of text with no MeasurementDatas element.
      retValue.m_oMeasurementData = (MeasurementData)m_oMeasurementData.Clone();
      retValue.m_sDescription = m_sDescription;
      retValue.m_sDevice = m_sDevice;
      retValue.m_sInitiator = m_sInitiator;
      retValue.m_sSerialNumber = m_sSerialNumber;
      retValue.m_sSystemName = m_sSystemName;
      retValue.m_sVersionInfo = m_sVersionInfo;

      return retValue;
    }

    #endregion

    #region Properties

    public Guid Guid
    {
      get { return m_oGuid; }
      set { m_oGuid = value; }
    }

    public string Initiator
    {
      get { return m_sInitiator; }
      set { m_sInitiator = value; }
    }

    public string Description
    {
      get { return m_sDescription; }
      set { m_sDescription = value; }
    }

    public string VersionInfo
    {
      get { return m_sVersionInfo; }
      set { m_sVersionInfo = value; }
    }

    public string Device
    {
      get { return m_sDevice; }
      set { m_sDevice = value; }
    }

    public string SerialNumber
    {
      get { return m_sSerialNumber; }
      set { m_sSerialNumber = value; }
    }

    public DateTime TimeStamp
    {
      get { return m_oDateTime; }
      set { m_oDateTime = value; }
    }

    public string SystemName
    {
      get { return m_sSystemName; }
      set { m_sSystemName = value; }
    }

    /// <summary>
    /// PlateName and PlateBarcode read and write straight through to the Labware object, so
    /// replacing Labware, as ParseXml does, changes what they return.
    /// </summary>
    public string PlateName
    {
      get { return m_oLabware.PlateName; }
      set { m_oLabware.PlateName = value; }
    }

    public string PlateBarcode
    {
      get { return m_oLabware.Barcode; }
      set { m_oLabware.Barcode = value; }
    }
    public MeasurementData MeasurementData
    {
      get { return m_oMeasurementData; }
      set { m_oMeasurementData = value; }
    }

    public ulong SequenceNumber
    {
      get { return m_nSequenceNumber; }
      set { m_nSequenceNumber = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Starts a new writer and buffer on each call, so every call returns a single document.
    /// </summary>
    public string GetXml()
    {
      Init();
      GetXml(m_oXmlWriter, m_oGuid);
      // Flush pushes whatever the writer still buffers into m_oContent; without it ToString could
      // return a truncated document.
      m_oXmlWriter.Flush();

      return m_oContent.ToString();
    }

    public void GetXml(XmlWriter oWriter, Guid oGuid)
    {
      oWriter.WriteStartDocument();
      oWriter.WriteStartElement(MeasurementResults.m_sTagMeasurementResult);

      // The attribute takes the passed oGuid, not the instance's own Guid, so a caller can stamp
      // the element with a different id.
      oWriter.WriteAttributeString(MeasurementResults.m_sTagGuid, XmlConvert.ToString(oGuid));

      GetSubXml(oWriter);

      oWriter.WriteEndElement();
      oWriter.WriteEndDocument();
    }

    /// <summary>
    /// Writes the same element without any Guid attribute; ParseXml of such output leaves Guid at
    /// its default value.
    /// </summary>
    public void GetXml(XmlWriter oWriter)
    {
      oWriter.WriteStartDocument();
      oWriter.WriteStartElement(MeasurementResults.m_sTagMeasurementResult);

      GetSubXml(oWriter);

      oWriter.WriteEndElement();
      oWriter.WriteEndDocument();
    }

    private void GetSubXml(XmlWriter oWriter)
    {
      oWriter.WriteElementString(MeasurementResults.m_sTagSequence, XmlConvert.ToString(m_nSequenceNumber));
      oWriter.WriteElementString(MeasurementResults.m_sTagInitiator, m_sInitiator);
      oWriter.WriteElementString(MeasurementResults.m_sTagDescription, m_sDescription);
      oWriter.WriteElementString(MeasurementResults.m_sTagVersionInfo, m_sVersionInfo);
      // Written converted to UTC and read back by ParseXml converted to local time, so a round
      // trip keeps the instant while Kind becomes Local. For example, 10:00 local at UTC+2 is
      // written as 08:00Z and read back as 10:00.
      oWriter.WriteElementString(MeasurementResults.m_sTagDateTime, XmlConvert.ToString(m_oDateTime, XmlDateTimeSerializationMode.Utc));
      oWriter.WriteElementString(MeasurementResults.m_sTagSystemName, m_sSystemName);
      oWriter.WriteElementString(MeasurementResults.m_sTagDevice, m_sDevice);
      oWriter.WriteElementString(MeasurementResults.m_sTagSerialNumber, m_sSerialNumber);

      // Labware output goes between the header fields and the MeasurementDatas element.
      m_oLabware.GetXml(oWriter);

      oWriter.WriteStartElement(MeasurementResults.m_sTagMeasurementDatas);
      m_oMeasurementData.GetXml(oWriter);
      oWriter.WriteEndElement();
    }

    public static MeasurementResults ParseXml(string sXml)
    {
      // Null or empty input skips parsing and returns this bare instance, with default fields, an
      // empty Labware and no MeasurementData.
      MeasurementResults retValue = new MeasurementResults();

      if (!string.IsNullOrEmpty(sXml)) // didn't get the static method to get an reader-object properly configured to write-access, 
      {                                // therefor I created a new instance and add the same configuration
        // The text is read as an element fragment rather than a full document, so output without
        // an XML declaration, as GetXml produces, is accepted.
        XmlTextReader reader =
                   new XmlTextReader(sXml, XmlNodeType.Element, null);
        // A DTD in the input makes the reader throw, and with no resolver set, no external
        // resource is fetched.
        reader.DtdProcessing = DtdProcessing.Prohibit;
        reader.XmlResolver = null;

        bool bPositioned = false;
        // The loop visits every node in document order, including the children of unrecognised
        // elements, so a known tag nested inside one still sets its field.
        while (bPositioned || reader.Read())
        {
          bPositioned = false;
          // Nodes without a name, such as text and whitespace, are skipped.
          if (reader.Name.Length == 0)
            continue;

          // Attributes are scanned only on the root element. Any attribute other than Guid is
          // ignored, and a malformed Guid makes XmlConvert.ToGuid throw FormatException.
          if (reader.Name == MeasurementResults.m_sTagMeasurementResult && reader.HasAttributes)
            while (reader.MoveToNextAttribute())
            {
              if (reader.Name == MeasurementResults.m_sTagGuid)
                retValue.Guid = XmlConvert.ToGuid(reader.Value);
            }
          else if (reader.Name == MeasurementResults.m_sTagMeasurementDatas)
          {
            // ReadInnerXml moves past the element onto the next node, which the loop then handles
            // without another Read.
            string xml = reader.ReadInnerXml();
            retValue.MeasurementData = MeasurementData.ParseXml(xml);
            bPositioned = true;
          }
          else if (reader.Name == MeasurementResults.m_sTagSequence)
            retValue.SequenceNumber = XmlConvert.ToUInt64(reader.ReadString());
          else if (reader.Name == MeasurementResults.m_sTagLabware)
          {
            string xml = reader.ReadInnerXml();
            // As with MeasurementDatas, only the inner XML of Labware is passed on, and the
            // returned object replaces the empty Labware from the constructor.
            retValue.m_oLabware = Labware.ParseXml(xml);
            bPositioned = true;
          }
          else if (reader.Name == MeasurementResults.m_sTagInitiator)
            retValue.Initiator = reader.ReadString();
          else if (reader.Name == MeasurementResults.m_sTagDescription)
            retValue.Description = reader.ReadString();
          else if (reader.Name == MeasurementResults.m_sTagVersionInfo)
            retValue.VersionInfo = reader.ReadString();
          else if (reader.Name == MeasurementResults.m_sTagDateTime)
            retValue.TimeStamp = XmlConvert.ToDateTime(reader.ReadString(), XmlDateTimeSerializationMode.Local);
          else if (reader.Name == MeasurementResults.m_sTagSystemName)
            retValue.SystemName = reader.ReadString();
          else if (reader.Name == MeasurementResults.m_sTagDevice)
            retValue.Device = reader.ReadString();
          else if (reader.Name == MeasurementResults.m_sTagSerialNumber)
            retValue.SerialNumber = reader.ReadString();
          else
            reader.MoveToContent();
        }
      }
      return retValue;
    }

    public static string HostName
    {
      get
      {
        // The lookup runs only while the cache is empty; later calls return the cached name.
        if (s_hostName == null)
        {
          try
          {
            // Socket and security failures are swallowed so the property never throws for them; a
            // missing or empty name falls through to the next source.
            s_hostName = Dns.GetHostName();
          }
          catch (SocketException)
          {
          }
          catch (SecurityException)
          {
          }
          if (s_hostName == null || s_hostName.Length == 0)
          {
            try
            {
              s_hostName = Environment.MachineName;
            }
            catch (InvalidOperationException)
            {
              // "Dynamic Host Configuration Protocol (DHCP) queries have failed, 
              // IP routing protocols have not converged, or incorrect domain information 
              // has been entered and cached for forward lookups during device installation." 
            }
            catch (SecurityException)
            {
            }
          }
          // This last fallback means the property never returns null or an empty string.
          if (s_hostName == null || s_hostName.Length == 0)
            s_hostName = "NOT AVAILABLE";
        }
        return s_hostName;
      }
    }
    #endregion
  }
}
