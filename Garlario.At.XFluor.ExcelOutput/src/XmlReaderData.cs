namespace Garlario.At.XFluor.ExcelOutput
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// The class handles the data of the MTP Reader for Common Output.
    /// </summary>
    public class XmlReaderData
    {
        /// <summary>
        /// The root element tag.
        /// </summary>
        public const string m_sTagRootElement = "MeasurementResultData"; // The root element tag.

        /// <summary>
        /// The element tag for the header.
        /// </summary>
        public const string m_sTagHeader = "Header";

        /// <summary>
        /// The element tag for the plate.
        /// </summary>
        public const string m_sTagPlate = "Plate";

        /// <summary>
        /// The element tag for the plate barcode.
        /// </summary>
        public const string m_sTagPlateBarcode = "BC";

        /// <summary>
        /// The element tag for the plate ID.
        /// </summary>
        public const string m_sTagPlateID = "ID";

        /// <summary>
        /// The element tag for the application info.
        /// </summary>
        public const string m_sTagAppInfo = "Application";

        /// <summary>
        /// The element tag for the date.
        /// </summary>
        public const string m_sTagDate = "Date";

        /// <summary>
        /// The element tag for the script.
        /// </summary>
        public const string m_sTagScript = "Script";

        /// <summary>
        /// The element tag for a section.
        /// </summary>
        public const string m_sTagSection = "Section";

        /// <summary>
        /// The element attribute tag for the section name.
        /// </summary>
        public const string m_sTagSectionName = "Name";

        /// <summary>
        /// The element attribute tag for the section start time.
        /// </summary>
        public const string m_sTagSectionStartTime = "Time_Start";

        /// <summary>
        /// The element attribute tag for the section end time.
        /// </summary>
        public const string m_sTagSectionEndTime = "Time_End";

        /// <summary>
        /// The element tag for warnings.
        /// </summary>
        public const string m_sTagWarnings = "Warnings";

        /// <summary>
        /// The element tag for a single warning.
        /// </summary>
        public const string m_sTagWarning = "Warning";

        /// <summary>
        /// The element tag for errors.
        /// </summary>
        public const string m_sTagErrors = "Errors";

        /// <summary>
        /// The element tag for a single error.
        /// </summary>
        public const string m_sTagError = "Error";

        /// <summary>
        /// The element tag for a set of parameters.
        /// </summary>
        public const string m_sTagParameters = "Parameters";

        /// <summary>
        /// The element tag for a single parameter.
        /// </summary>
        public const string m_sTagParameter = "Parameter";

        /// <summary>
        /// The element attribute tag for the parameter name.
        /// </summary>
        public const string m_sTagParamName = "Name";

        /// <summary>
        /// The element attribute tag for the parameter value.
        /// </summary>
        public const string m_sTagParamValue = "Value";

        /// <summary>
        /// The element attribute tag for the parameter unit.
        /// </summary>
        public const string m_sTagParamUnit = "Unit";

        /// <summary>
        /// The element tag for the data.
        /// </summary>
        public const string m_sTagDataElement = "Data";

        /// <summary>
        /// The element attribute tag for the cycle number.
        /// </summary>
        public const string m_sTagCycle = "Cycle";

        /// <summary>
        /// The element tag for a well.
        /// </summary>
        public const string m_sTagWellElem = "Well";

        /// <summary>
        /// The element attribute tag for the position of well.
        /// </summary>
        public const string m_sTagPos = "Pos";

        /// <summary>
        /// The element attribute tag for the type of datavalue.
        /// </summary>
        public const string m_sTagDataType = "Type";

        /// <summary>
        /// The element attribute tag for the wavelength.
        /// </summary>
        public const string m_sTagWavelength = "WL";

        /// <summary>
        /// The element tag for the software versions.
        /// </summary>
        public const string m_sTagSWVersion = "Software_Versions";

        /// <summary>
        /// The element tag for the version.
        /// </summary>
        public const string m_sTagVersion = "Version";

        /// <summary>
        /// The element tag for the instrument.
        /// </summary>
        public const string m_sTagInstrument = "Instrument";

        /// <summary>
        /// The element tag for the instrument name.
        /// </summary>
        public const string m_sTagInstrumentName = "Name";

        /// <summary>
        /// The element tag for the instrument serial number.
        /// </summary>
        public const string m_sTagInstrumentSerialNumber = "SerialNumber";

        /// <summary>
        /// The element tag for the hardware versions.
        /// </summary>
        public const string m_sTagHWVersion = "Hardware_Versions";

        /// <summary>
        /// The element tag for the actions.
        /// </summary>
        public const string m_sTagActions = "Actions";

        /// <summary>
        /// The element tag for an action.
        /// </summary>
        public const string m_sTagAction = "Action";

        /// <summary>
        /// The element attribute tag for the temperature of a cycle.
        /// </summary>
        public const string m_sTagCycleTemperature = "Temperature";

        /// <summary>
        /// The element attribute tag for the label Id.
        /// </summary>
        public const string m_sTagLabel = "LabelId";

        /// <summary>
        /// The element attribute tag for the gain.
        /// </summary>
        public const string m_sTagGain = "Gain_Used";

        /// <summary>
        /// The element attribute tag for the position of multiple reads per well.
        /// </summary>
        public const string m_sTagMRWPosition = "MRW_Position";

        /// <summary>
        /// The element attribute tag for the type of a focus point.
        /// </summary>
        public const string m_sTagFPType = "Type";

        /// <summary>
        /// The element attribute tag for the meaning of a focus point.
        /// </summary>
        public const string m_sTagFPMeaning = "Meaning";

        /// <summary>
        /// The element attribute tag for the meaning of a cuvette.
        /// </summary>
        public const string m_sTagCuvMeaning = "Meaning";

        /// <summary>
        /// The element attribute tag for loop of a cuvette.
        /// </summary>
        public const string m_sTagCuvLoop = "Loop";

        /// <summary>
        /// The element attribute tag for a cuvette.
        /// </summary>
        public const string m_sTagCuvette = "Cuvette";

        /// <summary>
        /// The element attribute tag for status of a well.
        /// </summary>
        public const string m_sTagStatus = "Status";

        /// <summary>
        /// The object which manages the xml document.
        /// </summary>
        private XmlDocument m_oXmlDoc;

        /// <summary>
        /// The root xml element.
        /// </summary>
        private XmlElement m_oRootElement;

        /// <summary>
        /// The header xml element.
        /// </summary>
        private XmlElement m_oHeaderElement;

        /// <summary>
        /// Platebarcode and PlateID xml element.
        /// </summary>
        private XmlElement m_oPlateElement;

        /// <summary>
        /// Header parameter xml element.
        /// </summary>
        private XmlElement m_oHeaderParameter;

        /// <summary>
        /// The software version header xml element.
        /// </summary>
        private XmlElement m_oHeaderSWVersions;

        /// <summary>
        /// The hardware version header xml element.
        /// </summary>
        private XmlElement m_oHeaderHWVersions;

        /// <summary>
        /// The instrument header xml element.
        /// </summary>
        private XmlElement m_oHeaderInstrument;

        /// <summary>
        /// The instrument name xml element.
        /// </summary>
        private XmlElement m_oHeaderInstrumentName;

        /// <summary>
        /// The instrument serial number xml element.
        /// </summary>
        private XmlElement m_oHeaderInstrumentSerialNumber;

        /// <summary>
        /// The xml element for the section header.
        /// </summary>
        private XmlElement m_oCurrentSection;

        /// <summary>
        /// The xml element for the warnings of the section header.
        /// </summary>
        private XmlElement m_oCurrentSectionHeaderWarning;

        /// <summary>
        /// The xml element for the errors of the section header.
        /// </summary>
        private XmlElement m_oCurrentSectionHeaderError;

        /// <summary>
        /// The xml element for the parameters of the section header.
        /// </summary>
        private XmlElement m_oCurrentSectionHeaderParameter;

        /// <summary>
        /// The xml element for the current data.
        /// </summary>
        private XmlElement m_oCurrentData;

        /// <summary>
        /// The xml element for the current well.
        /// </summary>
        private XmlElement m_oCurrentWell;

        /// <summary>
        /// The xml element for the actions.
        /// </summary>
        private XmlElement m_oActions;

        /// <summary>
        /// The xml element for the current action.
        /// </summary>
        private XmlElement m_oCurrentAction;

        /// <summary>
        /// The dictionary of the gain positions.
        /// </summary>
        private Dictionary<int, XmlElement> m_oGainPosition = new Dictionary<int, XmlElement>();

        /// <summary>
        /// The dictionary of the mirror positions.
        /// </summary>
        private Dictionary<int, XmlElement> m_oMirrorPosition = new Dictionary<int, XmlElement>();

        /// <summary>
        /// The dictionary of the z positions.
        /// </summary>
        private Dictionary<int, XmlElement> m_oZPositionPosition = new Dictionary<int, XmlElement>();

        /// <summary>
        /// The dictionary of the g-Factors.
        /// </summary>
        private Dictionary<int, XmlElement> m_oGFactorPosition = new Dictionary<int, XmlElement>();

        /// <summary>
        /// The dictionary of the cycle numbers and Data xml element.
        /// </summary>
        private Dictionary<int, XmlElement> m_oDataDictionary = new Dictionary<int, XmlElement>();

        /// <summary>
        /// The dictionary of combined cycle numbers, well position and well type and the well xml element.
        /// </summary>
        private Dictionary<string, XmlElement> m_oWellDataDictionary = new Dictionary<string, XmlElement>();

        /// <summary>
        /// Indicates if validation was successful. The message is empty if no error occured.
        /// </summary>
        private string m_sValidationMessage = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlReaderData"/> class.
        /// </summary>
        public XmlReaderData()
        {
            this.m_oXmlDoc = new XmlDocument();
            // With a null resolver, external resources referenced by a document passed to Load are
            // not fetched.
            this.m_oXmlDoc.XmlResolver = null;
            // The declaration has to be the first child, ahead of the root element that
            // WriteHeader appends.
            XmlDeclaration xmldecl = this.m_oXmlDoc.CreateXmlDeclaration("1.0", "UTF-8", string.Empty);
            this.m_oXmlDoc.AppendChild(xmldecl);

            // The schema text comes from a resource string. The null namespace argument means the
            // schema's own target namespace is used, and Validate checks against this set.
            m_oXmlDoc.Schemas.Add(null, XmlReader.Create(new StringReader(ExcelOutputLocalization.XMLOutputSchema)));
        }

        /// <summary>
        /// Writes the header.
        /// </summary>
        /// <param name="sGarlarioFile">Name of the script file.</param>
        /// <param name="m_sPlateID">The plate identifier.</param>
        public void WriteHeader(string sGarlarioFile, string m_sPlateID)
        {
            // Call once, before any other writer: every other method writes into the elements
            // cached here. Any exception is passed on to the caller, and a failure partway leaves
            // a partial tree in the document.
            try
            {
                XmlElement oRootElement;

                // append the comment lines and the root element to the document
                oRootElement = this.m_oXmlDoc.CreateElement(m_sTagRootElement);
                this.m_oRootElement = oRootElement;
                this.m_oXmlDoc.AppendChild(this.m_oRootElement);

                // The comment nodes label each block in the saved file. Schema validation ignores
                // comments.
                XmlComment oPlateComment = this.m_oXmlDoc.CreateComment(m_sTagPlate);
                oRootElement.AppendChild(oPlateComment);

                // The Plate element is kept so that WritePlateBarcode can add BC after the ID
                // later.
                this.m_oPlateElement = this.m_oXmlDoc.CreateElement(m_sTagPlate);

                // create Plate elements
                XmlElement oCurElem0PlateID = this.m_oXmlDoc.CreateElement(m_sTagPlateID);
                oCurElem0PlateID.InnerText = m_sPlateID;
                this.m_oPlateElement.AppendChild(oCurElem0PlateID);

                oRootElement.AppendChild(this.m_oPlateElement);

                XmlComment oHeaderComment = this.m_oXmlDoc.CreateComment(m_sTagHeader);
                oRootElement.AppendChild(oHeaderComment);

                this.m_oHeaderElement = this.m_oXmlDoc.CreateElement(m_sTagHeader);
                oRootElement.AppendChild(this.m_oHeaderElement);

                // create SoftwareVersion element
                this.m_oHeaderSWVersions = this.m_oXmlDoc.CreateElement(m_sTagSWVersion);
                this.m_oHeaderElement.AppendChild(this.m_oHeaderSWVersions);

                // create Instrument element
                this.m_oHeaderInstrument = this.m_oXmlDoc.CreateElement(m_sTagInstrument);
                this.m_oHeaderElement.AppendChild(this.m_oHeaderInstrument);

                this.m_oHeaderInstrumentName = this.m_oXmlDoc.CreateElement("Name");
                this.m_oHeaderInstrument.AppendChild(this.m_oHeaderInstrumentName);

                this.m_oHeaderInstrumentSerialNumber = this.m_oXmlDoc.CreateElement(m_sTagInstrumentSerialNumber);
                this.m_oHeaderInstrument.AppendChild(this.m_oHeaderInstrumentSerialNumber);

                // create HardwareVersion element
                this.m_oHeaderHWVersions = this.m_oXmlDoc.CreateElement(m_sTagHWVersion);
                this.m_oHeaderElement.AppendChild(this.m_oHeaderHWVersions);

                // create Parameters
                this.m_oHeaderParameter = this.m_oXmlDoc.CreateElement(m_sTagParameters);
                this.m_oHeaderElement.AppendChild(this.m_oHeaderParameter);

                // create Attribute of the root element
                XmlAttribute oDateAttr = this.m_oXmlDoc.CreateAttribute(m_sTagDate);
                // Local time is converted to UTC and serialized with a trailing "Z", so the value
                // doesn't depend on the machine's time zone.
                oDateAttr.Value = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Utc); 
                oRootElement.Attributes.Append(oDateAttr);

                // create Script element
                XmlComment oScriptComment = this.m_oXmlDoc.CreateComment(m_sTagScript);
                oRootElement.AppendChild(oScriptComment);
                XmlElement oScript = this.m_oXmlDoc.CreateElement(m_sTagScript);
                // InnerXml parses the argument as markup, so it must be a well-formed XML
                // fragment. Text containing a bare '<' or '&' throws XmlException, which the
                // catch below passes on to the caller.
                oScript.InnerXml = sGarlarioFile;
                this.m_oRootElement.AppendChild(oScript);

                // create Action element
                XmlComment oActionsComment = this.m_oXmlDoc.CreateComment(m_sTagActions);
                oRootElement.AppendChild(oActionsComment);
                this.m_oActions = this.m_oXmlDoc.CreateElement(m_sTagActions);
                this.m_oRootElement.AppendChild(this.m_oActions);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes an attribute to the header.
        /// </summary>
        /// <param name="sTag">The type of the attribute.</param>
        /// <param name="sValue">The attribute value.</param>
        public void WriteHeaderAttribute(string sTag, string sValue)
        {
            XmlAttribute xmlAttr = this.m_oXmlDoc.CreateAttribute(sTag);
            xmlAttr.Value = sValue;
            this.m_oHeaderElement.Attributes.Append(xmlAttr);
        }

        /// <summary>
        /// Write a parameter for the script properties to the header.
        /// </summary>
        /// <param name="sTag">The type of the parameter.</param>
        /// <param name="sParam">The name of the parameter.</param>
        /// <param name="sValue">The parameter value.</param>
        /// <param name="sUnit">The unit of the parameter.</param>
        public void WriteHeaderParameter(string sTag, string sParam, string sValue, string sUnit)
        {
            XmlElement oCurElem = null;
            oCurElem = this.CreateParameterElement(XmlReaderData.m_sTagParameters, sParam, sValue, sUnit);
            // Header parameters always go into the Parameters element under Header, never into a
            // section.
            this.m_oHeaderParameter.AppendChild(oCurElem);
        }

        /// <summary>
        /// Writes the header software version.
        /// </summary>
        /// <param name="sVersion">The software version.</param>
        public void WriteHeaderSWVersion(string sVersion)
        {
            XmlElement xmlElem = this.m_oXmlDoc.CreateElement(XmlReaderData.m_sTagVersion);
            xmlElem.InnerText = sVersion;
            // Each call adds one Version child, and the order of calls is kept.
            this.m_oHeaderSWVersions.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes the header hardware version.
        /// </summary>
        /// <param name="sVersion">The hardware version.</param>
        public void WriteHeaderHWVersion(string sVersion)
        {
            XmlElement xmlElem = this.m_oXmlDoc.CreateElement(XmlReaderData.m_sTagVersion);
            xmlElem.InnerText = sVersion;
            // Each call adds one Version child, and the order of calls is kept.
            this.m_oHeaderHWVersions.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes the header header instrument name.
        /// </summary>
        /// <param name="sName">The header name.</param>
        public void WriteHeaderInstrumentName(string sName)
        {
            // Overwrites the text of the single Name element. If this is never called, the element
            // stays empty.
            this.m_oHeaderInstrumentName.InnerText = sName;
        }

        /// <summary>
        /// Writes the header instrument serial number.
        /// </summary>
        /// <param name="sSerialNumber">The header serial number.</param>
        public void WriteHeaderInstrumentSerialNumber(string sSerialNumber)
        {
            // Overwrites the text of the single SerialNumber element. If this is never called, the
            // element stays empty.
            this.m_oHeaderInstrumentSerialNumber.InnerText = sSerialNumber;
        }

        /// <summary>
        /// Writes a section header attribute.
        /// </summary>
        /// <param name="sTag">The type of the section attribute.</param>
        /// <param name="sValue">The value of the section attribute.</param>
        public void WriteSectionHeaderAttribute(string sTag, string sValue)
        {
            // if it is the first section entry a section will be created
            this.CreateSection();

            // Opens a section on first use, so attributes such as Name or times can be set before
            // any parameters or data.
            XmlAttribute xmlAttr = this.m_oXmlDoc.CreateAttribute(sTag);
            xmlAttr.Value = sValue;
            this.m_oCurrentSection.Attributes.Append(xmlAttr);
        }

        /// <summary>
        /// Sets the internal data to NULL.
        /// </summary>
        public void EndSection()
        {
            // The next section write after this opens a new Section element. Clearing the position
            // dictionaries means UpdateGain, UpdateMirror, UpdateZPosition and UpdateGFactor find
            // nothing, and change nothing, until the next section registers new elements.
            this.m_oCurrentSection = null;
            this.m_oCurrentData = null;
            this.m_oDataDictionary.Clear();
            this.m_oCurrentWell = null;            
            this.m_oWellDataDictionary.Clear();

            this.m_oMirrorPosition.Clear();
            this.m_oZPositionPosition.Clear();
            this.m_oGainPosition.Clear();
            this.m_oGFactorPosition.Clear();
        }

        /// <summary>
        /// Writes the header parameter of a section.
        /// </summary>
        /// <param name="sTag">The type of the parameter.</param>
        /// <param name="iLabelId">The Id of a section (= 1-4).</param>
        /// <param name="sParamKey">Key of the parameter.</param>
        /// <param name="sParam">The name of the parameter.</param>
        /// <param name="sValue">The parameter value.</param>
        /// <param name="sUnit">The unit of the parameter.</param>
        public int WriteSectionHeaderParameter(string sTag, int iLabelId, string sParamKey, string sParam, string sValue, string sUnit)
        {
            // if this is the first data xml element a new section will be created
            this.CreateSection();

            // These are created in this order on the first parameter of a section. Warnings,
            // Errors and Parameters therefore come before the Data elements only if a parameter is
            // written before the first data value.
            this.CreateSectionHeaderWarning();
            this.CreateSectionHeaderErrors();
            this.CreateSectionHeaderParameter();

            XmlElement xmlElem = null;
            if (sTag == XmlReaderData.m_sTagWarnings)
            {
                xmlElem = this.CreateParameterElement(XmlReaderData.m_sTagWarnings, sParam, sValue, sUnit);
                this.m_oCurrentSectionHeaderWarning.AppendChild(xmlElem);
            }
            else if (sTag == XmlReaderData.m_sTagErrors)
            {
                xmlElem = this.CreateParameterElement(XmlReaderData.m_sTagErrors, sParam, sValue, sUnit);
                this.m_oCurrentSectionHeaderError.AppendChild(xmlElem);
            }
            else if (sTag == XmlReaderData.m_sTagParameters)
            {
                xmlElem = this.CreateParameterElement(XmlReaderData.m_sTagParameters, sParam, sValue, sUnit);
                this.m_oCurrentSectionHeaderParameter.AppendChild(xmlElem);

                // sParamKey, not the displayed name sParam, decides which dictionary tracks the
                // element. Elements are registered only for the Parameters tag.
                if (sParamKey == "Gain")
                {
                    // value was changed to enable the Multiple Reads Per Well for the last Well of a Plate
                    // It can be the case, that the gain was measured the 2nd time (Multiple Reads Per Well for single well)
                    // and the gain is already listed
                    if (this.m_oGainPosition.ContainsKey(iLabelId))
                    {
                        iLabelId++;
                    }

                    this.m_oGainPosition.Add(iLabelId, xmlElem);
                }
                else if (sParamKey == "Low_Gain")
                {
                    // value was changed to enable the Multiple Reads Per Well for the last Well of a Plate
                    // It can be the case, that the gain was measured the 2nd time (Multiple Reads Per Well for single well)
                    // and the gain is already listed
                    if (this.m_oGainPosition.ContainsKey(iLabelId))
                    {
                        iLabelId++;
                    }

                    this.m_oGainPosition.Add(iLabelId, xmlElem);
                }
                else if (sParamKey == "High_Gain")
                {
                    // High_Gain elements are keyed by (iLabelId + 1) * 10000, so label 1 becomes
                    // 20000 and label 4 becomes 50000. This keeps them apart from the small label
                    // keys that Gain and Low_Gain use in the same dictionary. UpdateGain rebuilds
                    // the key with the same formula, so both places must change together. A second
                    // High_Gain for the same label within one section makes Add throw
                    // ArgumentException.
                    this.m_oGainPosition.Add((iLabelId + 1) * 10000, xmlElem);
                }
                else if (sParamKey == "GFactor")
                {
                    // Only the first GFactor per label in a section is registered. Later ones are
                    // still written into the Parameters element, but UpdateGFactor never reaches
                    // them.
                    if (!m_oGFactorPosition.ContainsKey(iLabelId))
                    {
                        this.m_oGFactorPosition.Add(iLabelId, xmlElem);
                    }
                }
                else if (sParamKey == "ZPos")
                {
                    // value was changed to enable the Multiple Reads Per Well for the last Well of a Plate
                    // It can be the case, that the zposition was measured the 2nd time (Multiple Reads Per Well for single well)
                    // and the zposition is already listed
                    if (this.m_oZPositionPosition.ContainsKey(iLabelId))
                    {
                        iLabelId++;
                    }

                    this.m_oZPositionPosition.Add(iLabelId, xmlElem);
                }
                else if (sParamKey == "Mirror")
                {
                    // value was changed to enable the Multiple Reads Per Well for the last Well of a Plate
                    // It can be the case, that the mirror was measured the 2nd time (Multiple Reads Per Well for single well)
                    // and the mirror is already listed
                    if (this.m_oMirrorPosition.ContainsKey(iLabelId))
                    {
                        iLabelId++;
                    }

                    this.m_oMirrorPosition.Add(iLabelId, xmlElem);
                }
            }

            // The key the element was stored under. It differs from the argument only when a
            // duplicate pushed it up by one.
            return iLabelId;
        }

        /// <summary>
        /// Writes data of a single, scan or multiple reads per well.
        /// </summary>
        /// <param name="nCycle">The cycle number (2 - n).</param>
        /// <param name="sPos">The position string of the measurement (e.g.: B5).</param>
        /// <param name="nRow">The row number of the measurement.</param>
        /// <param name="nCol">The column number of the measurement.</param>
        /// <param name="nLabelId">The id of the used Label (= 1-4).</param>
        /// <param name="fValue">The measurement value / result value.</param>
        /// <param name="nTime">The time stamp of the measurement (time since instrument start).</param>
        /// <param name="bValid">True if the measurement was valid.</param>
        /// <param name="sInvalidTag">The tag to mark the data as invalid.</param>
        /// <param name="sStatusTag">The status of the measurement.</param>
        public void WriteData(int nCycle, string sPos, int nRow, int nCol, int nLabelId, double fValue, int nTime, bool bValid, string sInvalidTag, string sStatusTag)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateWell("Single", sPos, nCycle);

            XmlElement xmlElem = this.m_oXmlDoc.CreateElement("Single");

            XmlAttribute tmpAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagLabel);
            tmpAttr.Value = XmlConvert.ToString(nLabelId);
            xmlElem.Attributes.Append(tmpAttr);

            // The Status attribute is written only for valid readings. An invalid reading carries
            // sInvalidTag as its text instead of a number.
            if (bValid)
            {
                XmlAttribute oStatusAttr = this.m_oXmlDoc.CreateAttribute(m_sTagStatus);
                oStatusAttr.Value = sStatusTag;
                xmlElem.Attributes.Append(oStatusAttr);

                NumberFormatInfo oNumFormat = NumberFormatInfo.InvariantInfo;
                // "0.####" with the invariant culture rounds to at most four decimals, drops
                // trailing zeros and always uses '.' as the separator. Examples: 1234.56789 gives
                // "1234.5679", 2.5 gives "2.5", 3.0 gives "3". The other data writers use the same
                // format.
                string str = string.Format(oNumFormat, "{0:0.####}", fValue);
                xmlElem.InnerText = str;
            }
            else
            {
                xmlElem.InnerText = sInvalidTag;
            }

            // Appends to the element selected by CreateWell above, so readings keep the order in
            // which they were written.
            this.m_oCurrentWell.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes the cuvette data.
        /// </summary>
        /// <param name="nCycle">The cycle.</param>
        /// <param name="nLabelId">The label identifier.</param>
        /// <param name="fValue">The value.</param>
        /// <param name="nTime">The time.</param>
        /// <param name="bValid">if set to <c>true</c> if valid.</param>
        /// <param name="sInvalidTag">The invalid tag.</param>
        /// <param name="sCuvetteLoop">The cuvette loop.</param>
        /// <param name="sCuvetteMeaning">The cuvette meaning.</param>
        public void WriteCuvetteData(int nCycle, int nLabelId, double fValue, int nTime, bool bValid, string sInvalidTag, string sCuvetteLoop, string sCuvetteMeaning)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateCuvette("Single", nCycle);

            XmlElement xmlElem = this.m_oXmlDoc.CreateElement("Single");

            XmlAttribute tmpAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagLabel);
            tmpAttr.Value = XmlConvert.ToString(nLabelId);
            xmlElem.Attributes.Append(tmpAttr);

            XmlAttribute tmpAttrMeaningCuvette = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagCuvMeaning);
            tmpAttrMeaningCuvette.Value = sCuvetteMeaning;
            xmlElem.Attributes.Append(tmpAttrMeaningCuvette);

            XmlAttribute tmpAttrLoopCuvette = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagCuvLoop);
            tmpAttrLoopCuvette.Value = sCuvetteLoop;
            xmlElem.Attributes.Append(tmpAttrLoopCuvette);

            if (bValid)
            {
                NumberFormatInfo oNumFormat = NumberFormatInfo.InvariantInfo;
                string str = string.Format(oNumFormat, "{0:0.####}", fValue);
                xmlElem.InnerText = str;
            }
            else
            {
                xmlElem.InnerText = sInvalidTag;
            }

            // The reading joins this cycle's single Cuvette element, whatever type it was created
            // with.
            this.m_oCurrentWell.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes data of a custum focus reads per well.
        /// </summary>
        /// <param name="nCycle">The cycle number (2 - n).</param>
        /// <param name="sPos">The position string of the measurement (e.g.: B5).</param>
        /// <param name="nRow">The row number of the measurement.</param>
        /// <param name="nCol">The column number of the measurement.</param>
        /// <param name="nLabelId">The id of the used Label (= 1-4).</param>
        /// <param name="fValue">The measurement value / result value.</param>
        /// <param name="nTime">The time stamp of the measurement (time since instrument start).</param>
        /// <param name="sType">type of the location string (Manual or Relative (default)).</param>
        /// <param name="sStatusTag">The status of the measurement.</param>
        /// <param name="sMeaning">The meaning of the location string (Top, Well, Bottom).</param>
        /// <param name="bValid">True if the measurement was valid.</param>
        /// <param name="sInvalidTag">The tag to mark the data as invalid.</param>
        public void WriteFPData(int nCycle, string sPos, int nRow, int nCol, int nLabelId, double fValue, int nTime, bool bValid, string sInvalidTag, string sType, string sMeaning, string sStatusTag)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateWell("Single", sPos, nCycle);

            XmlElement xmlElem = this.m_oXmlDoc.CreateElement("Single");

            XmlAttribute tmpAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagLabel);
            tmpAttr.Value = XmlConvert.ToString(nLabelId);
            xmlElem.Attributes.Append(tmpAttr);

            XmlAttribute tmpAttrTypeReadingPoint = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagFPType);
            tmpAttrTypeReadingPoint.Value = sType;
            xmlElem.Attributes.Append(tmpAttrTypeReadingPoint);

            XmlAttribute tmpAttrMeaningReadingPoint = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagFPMeaning);
            tmpAttrMeaningReadingPoint.Value = sMeaning;
            xmlElem.Attributes.Append(tmpAttrMeaningReadingPoint);

            if (bValid)
            {
                XmlAttribute oStatusAttr = this.m_oXmlDoc.CreateAttribute(m_sTagStatus);
                oStatusAttr.Value = sStatusTag;
                xmlElem.Attributes.Append(oStatusAttr);

                NumberFormatInfo oNumFormat = NumberFormatInfo.InvariantInfo;
                string str = string.Format(oNumFormat, "{0:0.####}", fValue);
                xmlElem.InnerText = str;
            }
            else
            {
                xmlElem.InnerText = sInvalidTag;
            }

            // Appended to the same Single well element as WriteData uses, so focus-point and plain
            // single readings of a well in one cycle sit together.
            this.m_oCurrentWell.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes data of a scan.
        /// </summary>
        /// <param name="nCycle">The cycle number (2 - n).</param>
        /// <param name="sPos">The position string of the measurement (e.g.: B5).</param>
        /// <param name="nRow">The row number of the measurement.</param>
        /// <param name="nCol">The column number of the measurement.</param>
        /// <param name="nLabelId">The id of the used Label (= 1-4).</param>
        /// <param name="fValue">The measurement value / result value.</param>
        /// <param name="nTime">The time stamp of the measurement (time since instrument start).</param>
        /// <param name="bValid">True if the measurement was valid.</param>
        /// <param name="sInvalidTag">The tag to mark the data as invalid.</param>
        /// <param name="sWavelength">The wavelength of the measurement</param>
        public void WriteScanData(int nCycle, string sPos, int nRow, int nCol, int nLabelId, double fValue, int nTime, bool bValid, string sInvalidTag, string sWavelength)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateWell("Scan", sPos, nCycle);

            // The wavelength is stored exactly as passed. No numeric formatting is applied to it.
            XmlElement xmlElem = this.m_oXmlDoc.CreateElement("Scan");

            XmlAttribute oWLAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagWavelength);
            oWLAttr.Value = sWavelength;
            xmlElem.Attributes.Append(oWLAttr);

            XmlAttribute tmpAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagLabel);
            tmpAttr.Value = XmlConvert.ToString(nLabelId);
            xmlElem.Attributes.Append(tmpAttr);

            if (bValid)
            {
                NumberFormatInfo oNumFormat = NumberFormatInfo.InvariantInfo;
                string str = string.Format(oNumFormat, "{0:0.####}", fValue);
                xmlElem.InnerText = str;
            }
            else
            {
                xmlElem.InnerText = sInvalidTag;
            }

            this.m_oCurrentWell.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes cuvette scan data.
        /// </summary>
        /// <param name="nCycle">The cycle.</param>
        /// <param name="nLabelId">The label identifier.</param>
        /// <param name="fValue">The value.</param>
        /// <param name="nTime">The time.</param>
        /// <param name="bValid">if set to <c>true</c> if valid.</param>
        /// <param name="sInvalidTag">The invalid tag.</param>
        /// <param name="sWavelength">The wavelength.</param>
        /// <param name="sCuvetteLoop">The cuvette loop.</param>
        /// <param name="sCuvetteMeaning">The cuvette meaning.</param>
        public void WriteCuvetteScanData(int nCycle, int nLabelId, double fValue, int nTime, bool bValid, string sInvalidTag, string sWavelength, string sCuvetteLoop, string sCuvetteMeaning)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateCuvette("Scan", nCycle);

            XmlElement xmlElem = this.m_oXmlDoc.CreateElement("Scan");

            XmlAttribute oWLAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagWavelength);
            oWLAttr.Value = sWavelength;
            xmlElem.Attributes.Append(oWLAttr);

            XmlAttribute tmpAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagLabel);
            tmpAttr.Value = XmlConvert.ToString(nLabelId);
            xmlElem.Attributes.Append(tmpAttr);

            XmlAttribute tmpAttrMeaningCuvette = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagCuvMeaning);
            tmpAttrMeaningCuvette.Value = sCuvetteMeaning;
            xmlElem.Attributes.Append(tmpAttrMeaningCuvette);

            XmlAttribute tmpAttrLoopCuvette = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagCuvLoop);
            tmpAttrLoopCuvette.Value = sCuvetteLoop;
            xmlElem.Attributes.Append(tmpAttrLoopCuvette);

            if (bValid)
            {
                NumberFormatInfo oNumFormat = NumberFormatInfo.InvariantInfo;
                string str = string.Format(oNumFormat, "{0:0.####}", fValue);
                xmlElem.InnerText = str;
            }
            else
            {
                xmlElem.InnerText = sInvalidTag;
            }

            // Joins the cycle's single Cuvette element, even when that element was created by a
            // Single reading.
            this.m_oCurrentWell.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes data of a multiple reads per well.
        /// </summary>
        /// <param name="nCycle">The cycle number (2 - n).</param>
        /// <param name="sPos">The position string of the measurement (e.g.: B5).</param>
        /// <param name="nRow">The row number of the measurement.</param>
        /// <param name="nCol">The column number of the measurement.</param>
        /// <param name="nLabelId">The id of the used Label (= 1-4).</param>
        /// <param name="fValue">The measurement value / result value.</param>
        /// <param name="nTime">The time stamp of the measurement (time since instrument start).</param>
        /// <param name="bValid">True if the measurement was valid.</param>
        /// <param name="sInvalidTag">The tag to mark the data as invalid.</param>
        /// <param name="sMRWPosition">The position of the well (Matrix, Down, Right).</param>
        public void WriteMRWData(int nCycle, string sPos, int nRow, int nCol, int nLabelId, double fValue, int nTime, bool bValid, string sInvalidTag, string sMRWPosition)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateWell("Multiple", sPos, nCycle);

            XmlElement xmlElem = this.m_oXmlDoc.CreateElement("Multiple");

            XmlAttribute tmpAttrMRWPosition = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagMRWPosition);
            tmpAttrMRWPosition.Value = sMRWPosition;
            xmlElem.Attributes.Append(tmpAttrMRWPosition);

            XmlAttribute tmpAttrLabel = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagLabel);
            tmpAttrLabel.Value = XmlConvert.ToString(nLabelId);
            xmlElem.Attributes.Append(tmpAttrLabel);

            if (bValid)
            {
                NumberFormatInfo oNumFormat = NumberFormatInfo.InvariantInfo;
                string str = string.Format(oNumFormat, "{0:0.####}", fValue);
                xmlElem.InnerText = str;
            }
            else
            {
                xmlElem.InnerText = sInvalidTag;
            }

            // Multiple-reads values get their own Well element of type "Multiple", separate from
            // Single readings of the same position.
            this.m_oCurrentWell.AppendChild(xmlElem);
        }

        /// <summary>
        /// Writes the plate barcode.
        /// </summary>
        /// <param name="sBarcode">Platebarcode</param>
        public void WritePlateBarcode(string sBarcode)
        {
            XmlElement oBarcode = this.m_oXmlDoc.CreateElement(XmlReaderData.m_sTagPlateBarcode);
            oBarcode.InnerText = sBarcode;
            // Each call appends another BC element after the ID. An earlier barcode is not
            // replaced.
            this.m_oPlateElement.AppendChild(oBarcode);
        }

        /// <summary>
        /// Writes the cycle start time of a cycle.
        /// </summary>
        /// <param name="nCycle">The cycle number.</param>
        /// <param name="sTime">The start time.</param>
        public void UpdateCycleStartTime(int nCycle, string sTime)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            XmlAttribute oAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagSectionStartTime);
            oAttr.Value = sTime;
            // XmlAttributeCollection.Append replaces an attribute of the same name. Calling again
            // for the same cycle therefore overwrites the start time instead of adding a second
            // one. The same applies to the temperature attributes and the header attributes.
            this.m_oCurrentData.Attributes.Append(oAttr);
        }

        /// <summary>
        /// Updates the temperature of a cycle.
        /// </summary>
        /// <param name="nCycle">The cycle number.</param>
        /// <param name="sTemperature">The temperature.</param>
        public void UpdateCycleTemperature(int nCycle, string sTemperature)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            XmlAttribute oAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagCycleTemperature);
            oAttr.Value = sTemperature;
            this.m_oCurrentData.Attributes.Append(oAttr);
        }

        /// <summary>
        /// Updates the temperature of a well, if temperature control is used.
        /// </summary>
        /// <param name="sTemperature">The temperature string.</param>
        /// <param name="sPos">The well position.</param>
        /// <param name="nCycle">The cycle number.</param>
        public void UpdateWellTemperature(string sTemperature, string sPos, int nCycle)
        {
            // create a data xml element, if it doesen't exist
            this.CreateDataElement(nCycle);

            // create a well xml element, if it doesn't exist
            this.CreateWell("Single", sPos, nCycle);

            XmlAttribute oAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagCycleTemperature);
            oAttr.Value = sTemperature;
            // The temperature goes only on the Single-type Well element for this position and
            // cycle. Scan or Multiple elements of the same well don't get it, and a Single element
            // is created if none exists yet.
            this.m_oCurrentWell.Attributes.Append(oAttr);
        }

        /// <summary>
        /// Updates the optimal gain value for a section.
        /// </summary>
        /// <param name="iLabelId">The Id of a section (= 1-4).</param>
        /// <param name="nGain">The optimal gain.</param>
        public void UpdateGain(int iLabelId, int nGain)
        {
            // Hack: during the measurement the used gain will be stored in a dictionary for the first reading of a well 
            // and will be updated for each multiple reads of a well.
            // Because the additional measurement of the gain is written to a separate section in the xml file,
            // the first gain reading cannot be updated.
            // Therefor the section which contains the first gain reading will be updated with the updated gain of the later section
            XmlElement xmlElem;
            // A gain of 10000 or more carries two gains packed in decimal digits. The remainder
            // below 10000 goes to the element registered under the label key by "Gain" or
            // "Low_Gain". The quotient goes to the "High_Gain" element under (iLabelId + 1) *
            // 10000. Example: nGain 120450 for label 2 writes 450 to key 2 and 12 to key 30000.
            if (nGain >= 10000)
            {
                // A missing key leaves xmlElem null, and that half of the packed value is not
                // written.
                this.m_oGainPosition.TryGetValue(iLabelId, out xmlElem);
                if (xmlElem != null)
                { 
                    xmlElem.SetAttribute(XmlReaderData.m_sTagParamValue, (nGain % 10000).ToString());
                }
                // The high key is rebuilt exactly as WriteSectionHeaderParameter stored it for
                // High_Gain.
                if (this.m_oGainPosition.TryGetValue((iLabelId+1) * 10000, out xmlElem))
                {
                    xmlElem.SetAttribute(XmlReaderData.m_sTagParamValue, (nGain / 10000).ToString());
                }
            }
            else
            {
                // Below 10000 the whole value goes to the element under the label key, and no
                // High_Gain element is touched.
                this.m_oGainPosition.TryGetValue(iLabelId, out xmlElem);
                if (xmlElem != null)
                { 
                    xmlElem.SetAttribute(XmlReaderData.m_sTagParamValue, nGain.ToString());
                }
            }
        }

        /// <summary>
        /// Updates the optimal mirror value for a section.
        /// </summary>
        /// <param name="iLabelId">The Id of a section (= 1-4).</param>
        /// <param name="sMirror">The optimal mirror.</param>
        public void UpdateMirror(int iLabelId, string sMirror)
        {
            XmlElement xmlElem;
            // Nothing happens if no Mirror parameter was registered under this id in the current
            // section.
            this.m_oMirrorPosition.TryGetValue(iLabelId, out xmlElem);            
            if (xmlElem != null)
            {
                xmlElem.SetAttribute(XmlReaderData.m_sTagParamValue, sMirror);
            }
        }

        /// <summary>
        /// Updates the optimal g-Factor value for a section.
        /// </summary>
        /// <param name="iLabelId">The Id of a section (= 1-4).</param>
        /// <param name="fGFactor">The optimal g-Factor.</param>
        public void UpdateGFactor(int iLabelId, double fGFactor)
        {
            XmlElement xmlElem;
            // Nothing happens if no GFactor was registered under this id in the current section.
            this.m_oGFactorPosition.TryGetValue(iLabelId, out xmlElem);
            if (xmlElem != null)
            {
                xmlElem.SetAttribute(XmlReaderData.m_sTagParamValue, fGFactor.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Updates the optimal z-position value for a section
        /// </summary>
        /// <param name="iLabelId">The Id of a section (= 1-4).</param>
        /// <param name="iZPosition">The optimal z-position.</param>
        public void UpdateZPosition(int iLabelId, int iZPosition)
        {
            XmlElement xmlElem;
            // Nothing happens if no ZPos parameter was registered under this id in the current
            // section.
            this.m_oZPositionPosition.TryGetValue(iLabelId, out xmlElem);
            if (xmlElem != null)
            {
                xmlElem.SetAttribute(XmlReaderData.m_sTagParamValue, iZPosition.ToString());
            }
        }

        /// <summary>
        /// Begins the action.
        /// </summary>
        /// <param name="sStartTime">The start time of the action.</param>
        public void BeginAction(string sStartTime)
        {
            // Each call appends a new Action under Actions and makes it current. WriteAction and
            // EndAction always target the most recent action, so one action must be finished
            // before the next begins.
            this.m_oCurrentAction = this.CreateAction();

            // A null or empty start time leaves the Time_Start attribute out.
            if (!string.IsNullOrEmpty(sStartTime))
            {
                XmlAttribute startAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagSectionStartTime);
                startAttr.Value = sStartTime;
                this.m_oCurrentAction.Attributes.Append(startAttr);
            }
        }

        /// <summary>
        /// Writes the action.
        /// </summary>
        /// <param name="sParam">The parameter.</param>
        /// <param name="sValue">The value.</param>
        /// <param name="sUnit">The unit.</param>
        public void WriteAction(string sParam, string sValue, string sUnit)
        {
            XmlElement oCurElem = this.CreateParameterElement(XmlReaderData.m_sTagParameter, sParam, sValue, sUnit);
            // Action parameters are appended in call order after any attributes of the action.
            this.m_oCurrentAction.AppendChild(oCurElem);
        }

        /// <summary>
        /// Ends the action.
        /// </summary>
        /// <param name="sEndTime">The end time of the action.</param>
        public void EndAction(string sEndTime)
        { 
            // Requires BeginAction first, because m_oCurrentAction is null until then. Unlike the
            // start time, the end time attribute is written even when it is empty.
            XmlAttribute endAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagSectionEndTime);
            endAttr.Value = sEndTime;
            this.m_oCurrentAction.Attributes.Append(endAttr);
        }

        /// <summary>
        /// Creates the well.
        /// </summary>
        /// <param name="sType">Type of the data (Single, Multiple, Scan).</param>
        /// <param name="sPos">The spos.</param>
        /// <param name="nCycle">The cycle number.</param>
        private void CreateWell(string sType, string sPos, int nCycle)
        {
            // The key combines position, cycle and data type, for example "B5_3_Single". Single,
            // Multiple and Scan readings of B5 in cycle 3 therefore land in three separate Well
            // elements, and each cycle gets its own. EndSection clears the dictionary, so a later
            // section starts new Well elements.
            string sCombined = sPos + "_" + nCycle + "_" +  sType;
            XmlElement val = null;
            if (this.m_oWellDataDictionary.TryGetValue(sCombined, out val))
            {
                // well already exists
                this.m_oCurrentWell = val;
            }
            else
            {
                // create a new well xml element
                XmlElement oCurWellElem = this.m_oXmlDoc.CreateElement(m_sTagWellElem);

                XmlAttribute posAttr = this.m_oXmlDoc.CreateAttribute(m_sTagPos);
                posAttr.Value = sPos;
                oCurWellElem.Attributes.Append(posAttr);

                XmlAttribute typeAttr = this.m_oXmlDoc.CreateAttribute(m_sTagDataType);
                typeAttr.Value = sType;
                oCurWellElem.Attributes.Append(typeAttr);

                this.m_oCurrentWell = oCurWellElem;
                // Appends under m_oCurrentData, so CreateDataElement for the same cycle must run
                // first. Every caller does that.
                this.m_oCurrentData.AppendChild(this.m_oCurrentWell);

                this.m_oWellDataDictionary.Add(sCombined, this.m_oCurrentWell);
            }
        }

        /// <summary>
        /// Creates the cuvette.
        /// </summary>
        /// <param name="sType">Type of the data (Single, Multiple, Scan).</param>
        /// <param name="nCycle">The cycle number.</param>
        private void CreateCuvette(string sType, int nCycle)
        {
            // Well is a cuvette
            string sCombined = "Cuvette_" + nCycle;
            // The key ignores sType, so there is one Cuvette element per cycle, for example
            // "Cuvette_3". Its Type attribute comes from whichever writer ran first in that cycle.
            // Later Single and Scan readings are appended to the same element.
            XmlElement val = null;
            if (this.m_oWellDataDictionary.TryGetValue(sCombined, out val))
            {
                this.m_oCurrentWell = val;
            }
            else
            {
                // create a new well xml element
                XmlElement oCurWellElem = this.m_oXmlDoc.CreateElement(XmlReaderData.m_sTagCuvette);

                XmlAttribute typeAttr;
                typeAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagDataType);

                typeAttr.Value = sType;
                oCurWellElem.Attributes.Append(typeAttr);

                this.m_oCurrentWell = oCurWellElem;
                this.m_oCurrentData.AppendChild(this.m_oCurrentWell);

                this.m_oWellDataDictionary.Add(sCombined, this.m_oCurrentWell);
            }
        }

        /// <summary>
        /// Creates a new section xml element, if it doesn't exist.
        /// </summary>
        private void CreateSection()
        {
            // Created on the first section write after construction or after EndSection. It needs
            // m_oRootElement from WriteHeader; without it this throws NullReferenceException.
            if (this.m_oCurrentSection == null)
            {
                XmlComment oSectionComment = m_oXmlDoc.CreateComment(m_sTagSection);
                this.m_oRootElement.AppendChild(oSectionComment);

                XmlElement oCurSectionElem = this.m_oXmlDoc.CreateElement(m_sTagSection);
                this.m_oCurrentSection = oCurSectionElem;
                this.m_oRootElement.AppendChild(this.m_oCurrentSection);

                // new section exists -> other elements have to be recreated
                this.m_oCurrentSectionHeaderParameter = null;
                this.m_oCurrentSectionHeaderWarning = null;        
                this.m_oCurrentSectionHeaderError = null;
            }
        }

        /// <summary>
        /// Creates the action.
        /// </summary>
        /// <returns>The xml element.</returns>
        private XmlElement CreateAction()
        {
            XmlElement oCurElem = this.m_oXmlDoc.CreateElement(m_sTagAction);
            this.m_oActions.AppendChild(oCurElem);

            return oCurElem;
        }

        /// <summary>
        /// Creates a parameter xml element.
        /// </summary>
        /// <param name="sTag">The tag name.</param>
        /// <param name="sParam">The parameter of the paramater element.</param>
        /// <param name="sValue">The value of the paramater element.</param>
        /// <param name="sUnit">The unit of the paramater element.</param>
        /// <returns>The created XML element.</returns>
        private XmlElement CreateParameterElement(string sTag, string sParam, string sValue, string sUnit)
        {
            XmlElement oCurElem = this.m_oXmlDoc.CreateElement(XmlReaderData.m_sTagParameter);

            XmlAttribute oParamAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagParamName);
            oParamAttr.Value = sParam;

            XmlAttribute oValueAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagParamValue);
            oValueAttr.Value = sValue;

            XmlAttribute oUnitAttr = this.m_oXmlDoc.CreateAttribute(XmlReaderData.m_sTagParamUnit);
            oUnitAttr.Value = sUnit;

            // A null or empty name, value or unit leaves that attribute out instead of writing it
            // empty. A later SetAttribute from the Update methods adds Value even if it was left
            // out here.
            if (!string.IsNullOrEmpty(sParam))
            {
                oCurElem.Attributes.Append(oParamAttr);
            }

            if (!string.IsNullOrEmpty(sValue))
            {
                oCurElem.Attributes.Append(oValueAttr);
            }

            if (!string.IsNullOrEmpty(sUnit))
            {
                oCurElem.Attributes.Append(oUnitAttr);
            }

            return oCurElem;
        }

        /// <summary>
        /// Create a warnings xml element for the section header, if no section element exists.
        /// </summary>
        private void CreateSectionHeaderWarning()
        {
            if (this.m_oCurrentSectionHeaderWarning == null)
            {
                XmlElement oCurSectionWarningElem = this.m_oXmlDoc.CreateElement(m_sTagWarnings);
                this.m_oCurrentSectionHeaderWarning = oCurSectionWarningElem;
                this.m_oCurrentSection.AppendChild(this.m_oCurrentSectionHeaderWarning);
            }
        }

        /// <summary>
        /// Create a errors xml element for the section header, if no error element exists.
        /// </summary>
        private void CreateSectionHeaderErrors()
        {
            if (this.m_oCurrentSectionHeaderError == null)
            {
                XmlElement oCurSectionErrorElem = this.m_oXmlDoc.CreateElement(m_sTagErrors);
                this.m_oCurrentSectionHeaderError = oCurSectionErrorElem;
                this.m_oCurrentSection.AppendChild(this.m_oCurrentSectionHeaderError);
            }
        }

        /// <summary>
        /// Create a parameters xml element for the section header, if no section element exists.
        /// </summary>
        private void CreateSectionHeaderParameter()
        {
            if (this.m_oCurrentSectionHeaderParameter == null)
            {
                XmlElement oCurSectionParameterElem = this.m_oXmlDoc.CreateElement(m_sTagParameters);
                this.m_oCurrentSectionHeaderParameter = oCurSectionParameterElem;
                this.m_oCurrentSection.AppendChild(this.m_oCurrentSectionHeaderParameter);
            }
        }

        /// <summary>
        /// Create an xml element of the cycle number, if it doesn't exist.
        /// </summary>
        /// <param name="nCycle">The cycle number.</param>
        private void CreateDataElement(int nCycle)
        {
            XmlElement val = null;
            if (this.m_oDataDictionary.TryGetValue(nCycle, out val))
            {
                // data element already exists
                this.m_oCurrentData = val;
            }
            else
            {
                // create a new data element
                XmlElement oCurElem = this.m_oXmlDoc.CreateElement(m_sTagDataElement);

                XmlAttribute tmpAttr = this.m_oXmlDoc.CreateAttribute(m_sTagCycle);
                tmpAttr.Value = XmlConvert.ToString(nCycle);
                oCurElem.Attributes.Append(tmpAttr);

                this.m_oCurrentData = oCurElem;
                // Data elements go into the current section. A section must be opened through
                // WriteSectionHeaderAttribute or WriteSectionHeaderParameter before any data,
                // cycle time or temperature is written; otherwise this throws
                // NullReferenceException.
                this.m_oCurrentSection.AppendChild(this.m_oCurrentData);

                // The cycle lookup is per section because EndSection clears it. A cycle number
                // that recurs in a later section gets a new Data element.
                this.m_oDataDictionary.Add(nCycle, this.m_oCurrentData);
            }
        }

        /// <summary>
        /// Writes the footer.
        /// </summary>
        public void WriteFooter()
        {
            // nothing to write
        }

        /// <summary>
        /// Loads the specified xml file. Any existing file contents will be discarded.
        /// </summary>
        /// <param name="sFilename">Name of the file.</param>
        /// <exception cref="ArgumentNullException">No filename was specified.</exception>
        /// <exception cref="FileNotFoundException">The filename doesn't exist.</exception>
        public void Load(string sFilename)
        {
            if (string.IsNullOrEmpty(sFilename))
            {
                // An empty string is rejected with the same exception as null.
                throw new ArgumentNullException("sFilename");
            }

            // Checked up front so a missing file is reported as FileNotFoundException carrying the
            // path.
            if (!System.IO.File.Exists(sFilename))
            {
                throw new FileNotFoundException(sFilename);
            }

            // This replaces the document content. The cached element fields still point to nodes
            // of the previous tree, so writer calls made after Load don't change the loaded
            // document.
            this.m_oXmlDoc.Load(sFilename);
        }

        /// <summary>
        /// Saves the xml document to the specified file.
        /// </summary>
        /// <param name="sFilename">Name of the file.</param>
        /// <exception cref="ArgumentNullException">No filename was specified.</exception>
        public void Save(string sFilename)
        {
            if (string.IsNullOrEmpty(sFilename))
            {
                throw new ArgumentNullException("sFilename");
            }

            // Output is indented four spaces per level and encoded as UTF-8. ToXmlString, by
            // contrast, returns the tree without indentation.
            XmlTextWriter xmlWriter = new XmlTextWriter(sFilename, System.Text.Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.Indentation = 4;
            this.m_oXmlDoc.WriteTo(xmlWriter);
            xmlWriter.Flush();
            xmlWriter.Close();
        }

        /// <summary>
        /// Returns the xml document as a string.
        /// </summary>
        /// <returns>The xml string.</returns>
        public string ToXmlString()
        {
            // OuterXml includes the XML declaration and has no added indentation.
            return this.m_oXmlDoc.OuterXml;
        }

        /// <summary>
        /// Indicates most recent validation result.
        /// </summary>
        /// <returns>True if validation was sucessful.</returns>
        public bool Validate()
        {
            // Reset so the message reflects only this validation run.
            this.m_sValidationMessage = "";
            // Because a handler is given, schema problems are reported through ValidationEventProc
            // instead of being thrown. The outcome is then read from SchemaInfo.
            this.m_oXmlDoc.Validate(new ValidationEventHandler(this.ValidationEventProc));
            // Valid means the document was checked against the schema added in the constructor
            // without errors.
            return (this.m_oXmlDoc.SchemaInfo.Validity == XmlSchemaValidity.Valid);
        }

        /// <summary>
        /// Returns the validation result, which will be loaded during the Validate() call.
        /// </summary>
        /// <returns>The validation result string. The result will be empty if validation was successful.</returns>
        public string GetValidationResult()
        {
            return this.m_sValidationMessage;
        }

        /// <summary>
        /// Validation event that is fired whenever an error or warning occurs during the call to Validate().
        /// </summary>
        /// <param name="obj">Unused.</param>
        /// <param name="e">Event argument containing severity and error message.</param>
        private void ValidationEventProc(object obj, ValidationEventArgs e)
        {
            // Messages accumulate one per line, each as the severity, a tab, and the message text.
            if (!string.IsNullOrEmpty(this.m_sValidationMessage))
            {
                // create a new line, if the validation message is not empty
                this.m_sValidationMessage += Environment.NewLine;
            }
            this.m_sValidationMessage += e.Severity + "\t" + e.Message;
        }

        /// <summary>
        /// Defines different types of measurement data.
        /// </summary>
        public class DataType
        {
            /// <summary>
            /// The single value.
            /// </summary>
            public const string Single = "Single";

            /// <summary>
            /// The scan value.
            /// </summary>
            public const string Scan = "Scan";

            /// <summary>
            /// The multiple reads per well value.
            /// </summary>
            public const string MultipleReadsPerWell = "Multiple";
        }
    }
}
