/*
 * Builds the data a result exporter reads for one measurement run from a GarlarioFile, the loaded
 * assemblies and the instrument modules. The constructor runs a fixed sequence: it fills a
 * MeasurementResults header, finds a cuvette and then a plate definition in the first matching
 * manual cycle, builds a MeasurementTree from a reloaded copy of the file, and records export
 * settings in a string-keyed Hashtable. The CreateMeasurementProxy* methods turn tree items into
 * new MeasurementSectionImpl objects. Callers append those with AddMeasurement, and the
 * IReaderDataProvider members then report sections, global parameters, version lists and labels
 * from that shared state.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common.MathLib;
using Garlario.At.FileManagement;
using Garlario.At.Common.Xml;
using Garlario.At.XFluor.Core;
using System.Globalization;

namespace Garlario.At.XFluor.Connect
{
    public class MeasurementDataProviderImpl : IMeasurementDataProvider
    {
        /// <summary>
        /// Selects the level an action belongs to, as stored in DictKey.WithinWhat; None is the
        /// zero default.
        /// </summary>
        public enum What
        {
            None = 0,

            Well,
            Kinetic,
            Measurement,
        }

        /// <summary>
        /// Pairs an action ID with a What level. It does not override Equals or GetHashCode, so as
        /// a Dictionary key two instances with the same ID and What are still distinct keys.
        /// </summary>
        private class DictKey
        {
            private int m_nID;
            private What m_nWhat;

            public DictKey(int nID, What eWhat)
            {
                m_nID = nID;
                m_nWhat = eWhat;
            }

            public int ID
            {
                get { return m_nID; }
                set { m_nID = value; }
            }

            public What WithinWhat
            {
                get { return m_nWhat; }
                set { m_nWhat = value; }
            }
        }

        /// <summary>
        /// The order of steps matters: the cuvette is looked up before the plate, so when both
        /// exist the global parameter list ends SYSTEM, USER, CUVETTE, PLATE. DetermineActions
        /// throws if the content is not a GarlarioMeasurement, so the constructor only completes
        /// for measurement files.
        /// </summary>
        public MeasurementDataProviderImpl(GarlarioFile oGarlarioFile,
                                           Dictionary<string, string> oAssemblies,
                                           ModuleList oModules,
                                           bool bHasHeating)
        {
            // The header starts with fixed text and the current local time; DeviceName and the
            // MeasurementResults setter can replace it later.
            m_oMeasResults = new MeasurementResults();
            m_oMeasResults.Initiator = "Garlario i-control";
            m_oMeasResults.Description = "Measurement Results";
            m_oMeasResults.Device = "infinite";
            m_oMeasResults.PlateBarcode = "Barcode";
            m_oMeasResults.PlateName = "Plate";
            m_oMeasResults.SerialNumber = "12345";
            m_oMeasResults.SystemName = "System";
            m_oMeasResults.TimeStamp = DateTime.Now;
            m_oMeasResults.VersionInfo = "Version";

            m_oGarlarioMeasurements = new ArrayList();

            // Global parameters are kept as localized name strings, and GetGlobalParameterValue
            // matches on these same strings, so a name added here needs a branch there.
            m_oGlobalParams = new ArrayList();
            m_oGlobalParams.Add(ParamLocalization.GLOBALPARAM_SYSTEM);
            m_oGlobalParams.Add(ParamLocalization.GLOBALPARAM_USER);

            m_oGarlarioFile = oGarlarioFile;
            m_oAssemblies = oAssemblies;
            m_oModules = oModules;
            m_bHasHeating = bHasHeating;

            DetermineCuvetteDefinition(m_oGarlarioFile);
            if (null != m_oCuvetteDef)
            {
                m_oGlobalParams.Add(ParamLocalization.PARAM_CUVETTE);
            }

            DeterminePlateDefinition(m_oGarlarioFile);
            if (null != m_oPlateDef)
            {
                m_oGlobalParams.Add(ParamLocalization.GLOBALPARAM_PLATE);
            }

            DetermineActions(m_oGarlarioFile);

            string workbook = "";
            string worksheet = "";
            // Hashtable.Add throws on a duplicate key, so each case adds "open", "workbook" and
            // "worksheet" exactly once. A destination outside these four cases adds none of them,
            // and GetSetting then returns null for those keys.
            switch (XFluorSettings.ResultPresentationSettings.GeneralDestination)
            {
                case ResultPresentationSettings.ResultDestination.NewWorkbook:
                    m_oConfigHashTable.Add("open", "new workbook");
                    m_oConfigHashTable.Add("workbook", workbook);
                    m_oConfigHashTable.Add("worksheet", worksheet);
                    break;
                case ResultPresentationSettings.ResultDestination.NewWorksheet:
                    m_oConfigHashTable.Add("open", "new worksheet");
                    m_oConfigHashTable.Add("workbook", workbook);
                    m_oConfigHashTable.Add("worksheet", worksheet);
                    break;
                // The workbook stays empty and the worksheet falls back to empty when no last used
                // worksheet is stored.
                case ResultPresentationSettings.ResultDestination.PreviousWorksheet:
                    m_oConfigHashTable.Add("open", "previous worksheet");
                    m_oConfigHashTable.Add("workbook", workbook);
                    string lastUsedWorksheet;
                    lastUsedWorksheet = XFluorSettings.ResultPresentationSettings.GeneralLastUsedWorksheet;
                    if (string.IsNullOrEmpty(lastUsedWorksheet) == false)
                    {
                        worksheet = lastUsedWorksheet;
                    }
                    m_oConfigHashTable.Add("worksheet", worksheet);
                    break;
                case ResultPresentationSettings.ResultDestination.UsedDefinedTemplate:
                    m_oConfigHashTable.Add("open", "use template");
                    workbook = XFluorSettings.ResultPresentationSettings.GeneralTemplate;
                    m_oConfigHashTable.Add("workbook", workbook);
                    worksheet = XFluorSettings.ResultPresentationSettings.GeneralWorksheet;
                    m_oConfigHashTable.Add("worksheet", worksheet);
                    break;
            }

            string datatype = XFluorSettings.ResultPresentationSettings.GeneralViewMode.ToString();
            m_oConfigHashTable.Add("datatype", datatype);

            // Outside test mode "output_row" is the string "-1"; in test mode it is the configured
            // row as text.
            datatype = XFluorSettings.TestMode ? XFluorSettings.ResultPresentationSettings.Row.ToString() : "-1";
            m_oConfigHashTable.Add("output_row", datatype);

            XmlSupport oXmlSupport = new XmlSupport();
            XmlNode oXmlNode;
            object document = oGarlarioFile.DocumentContent;
            GarlarioMeasurement measurement = document as GarlarioMeasurement;
            // The "GarlarioFile" setting exists only when the document is a measurement. For any
            // other content GetSetting("GarlarioFile") returns null.
            if (null != measurement)
            {
                // The measurement's own XML node is wrapped in a fresh XmlSupport document and
                // stored as one string, so readers of this setting get a full XML document rather
                // than a node.
                oXmlNode = measurement.GetXmlNode(oXmlSupport);
                oXmlSupport.AddXmlNode(oXmlNode);
                string sXmlDocument = oXmlSupport.XmlDocumentAsString();
                m_oConfigHashTable.Add("GarlarioFile", sXmlDocument);
            }
        }

        #region IMeasurementDataProvider interface

        /// <summary>
        /// Rows and the other plate-shape properties go through GetPlateDef and throw a
        /// NullReferenceException when neither a plate nor a cuvette definition was found.
        /// </summary>
        public uint Rows
        {
            get { return (uint) GetPlateDef().RectangleBaseDimensions.NROfRows; }
        }

        public uint Cols
        {
            get { return (uint) GetPlateDef().RectangleBaseDimensions.NROfColumns; }
        }

        public int WellBaseDimensionX
        {
            get { return GetPlateDef().WellBaseDimensions.X; }
        }

        public int WellBaseDimensionY
        {
            get { return GetPlateDef().WellBaseDimensions.Y; }
        }

        public PlateWellTopShape WellTopShape
        {
            get { return GetPlateDef().WellBaseDimensions.TopShape; }
        }

        /// <summary>
        /// Replacing the MeasurementResults object also changes what DeviceName, GetTime,
        /// GetInstrumentInfo, GetInstrumentSNR and the USER and SYSTEM global parameters return.
        /// </summary>
        public MeasurementResults MeasurementResults
        {
            get { return m_oMeasResults; }
            set { m_oMeasResults = value; }
        }

        /// <summary>
        /// return the number of the measurement sections
        /// </summary>
        public int NrOfMeasurements
        {
            get { return m_oGarlarioMeasurements.Count; }
        }

        public GarlarioFile GarlarioFile
        {
            get { return m_oGarlarioFile; }
        }

        public GarlarioPlateDefinition GarlarioPlateDefinition
        {
            get { return GetPlateDef(); }
        }

        public bool Simulation
        {
            get { return m_bSimulation; }
            set { m_bSimulation = value; }
        }

        public string DeviceName
        {
            get { return m_oMeasResults.Device; }
            set { m_oMeasResults.Device = value; }
        }

        public bool UseInvariantCulture
        {
            get { return m_bUseInvariantCulture; }
            set { m_bUseInvariantCulture = value; }
        }

        public bool S3
        {
            get { return m_bS3; }
            set { m_bS3 = value; }
        }
        #endregion

        /// <summary>
        /// Serializes the file to XML and loads it back, so the action tree is built on a separate
        /// object graph from m_oGarlarioFile. If the content is not a measurement, the cast throws;
        /// if it is null, no tree is built and every CreateMeasurementProxy* method later fails.
        /// </summary>
        private void DetermineActions(GarlarioFile oGarlarioFile)
        {
            XmlSupport oXmlSupport = new XmlSupport();
            XmlNode oXmlNode = oGarlarioFile.GetXmlNode(oXmlSupport);
            oXmlSupport.AddXmlNode(oXmlNode);
            string sXmlDocument = oXmlSupport.XmlDocumentAsString();

            GarlarioFile file = (GarlarioFile) FileHandling.LoadXml(sXmlDocument);
            GarlarioMeasurement measurement = (GarlarioMeasurement) file.DocumentContent;
            if (null != measurement)
            {
                m_oMeasurementTree = new MeasurementTree(measurement);
            }
        }

        /// <summary>
        /// Returns the plate definition when one exists, else the cuvette definition, else null. A
        /// plate therefore wins whenever both were found.
        /// </summary>
        private GarlarioPlateDefinition GetPlateDef()
        {
            GarlarioPlateDefinition plateDef = null;

            if ((null == m_oPlateDef) && (null != m_oCuvetteDef))
            {
                plateDef = m_oCuvetteDef;
            }
            else
            {
                plateDef = m_oPlateDef;
            }

            return plateDef;
        }

        /// <summary>
        /// Builds a new section holding the pre-action parameters for nID. Items for which
        /// ExtractParam returns null are skipped. The section is returned without being stored;
        /// AddMeasurement appends it to the list that GetSection reads.
        /// </summary>
        public MeasurementSectionImpl CreateMeasurementProxyForPreActions(int nID, GarlarioReaderDefinition oDefinitions, bool bCuvette)
        {
            MeasurementSectionImpl oSection = new MeasurementSectionImpl(GetPlateDef(), GarlarioFile, oDefinitions, m_bHasHeating, m_bSimulation);

            ParamExtractor oParamExtractor = new ParamExtractor(m_bUseInvariantCulture);
            // Throws a NullReferenceException when DetermineActions built no tree.
            List<MeasurementTree.TreeItem> listTreeItems = m_oMeasurementTree.DeterminePreActionsForID(nID, bCuvette);

            MeasurementParams oMeasParams = new MeasurementParams();
            foreach (MeasurementTree.TreeItem treeItem in listTreeItems)
            {
                MeasurementParams oParams = oParamExtractor.ExtractParam(treeItem);
                if (null != oParams)
                {
                    oMeasParams.AddParamRange(oParams);
                }
            }
            // PrePreAction description only when there are some params
            if (oMeasParams.ParamList.Count > 0)
            {
                oSection.MeasurementParamList.AddParamRange(oParamExtractor.GetActionDescription());
            }
            oSection.MeasurementParamList.AddParamRange(oMeasParams);

            return oSection;
        }

        /// <summary>
        /// Collects the parameters of the actions for nID into a new section, without adding it to
        /// the stored list. Unlike the pre-action variant, every ExtractParam result is passed on
        /// without a null check.
        /// </summary>
        public MeasurementSectionImpl CreateMeasurementProxyForAction(int nID, GarlarioReaderDefinition oDefinitions, bool bCuvette)
        {
            MeasurementSectionImpl oSection = new MeasurementSectionImpl(GetPlateDef(), GarlarioFile, oDefinitions, m_bHasHeating, m_bSimulation);

            ParamExtractor oParamExtractor = new ParamExtractor(m_bUseInvariantCulture);

            List<MeasurementTree.TreeItem> listTreeItems = m_oMeasurementTree.DetermineActionsForID(nID, true);

            foreach (MeasurementTree.TreeItem treeItem in listTreeItems)
            {
                MeasurementParams oParams = oParamExtractor.ExtractParam(treeItem);
                oSection.MeasurementParamList.AddParamRange(oParams);
            }

            return oSection;
        }

        /// <summary>
        /// Same collection as CreateMeasurementProxyForAction, but each extracted parameter is
        /// rewritten before it is added.
        /// </summary>
        public MeasurementSectionImpl CreateMeasurementProxyForActionWithParam(int nID, GarlarioReaderDefinition oDefinitions, bool bCuvette, string sParam)
        {
            MeasurementSectionImpl oSection = new MeasurementSectionImpl(GetPlateDef(), GarlarioFile, oDefinitions, m_bHasHeating, m_bSimulation);

            ParamExtractor oParamExtractor = new ParamExtractor(m_bUseInvariantCulture);

            List<MeasurementTree.TreeItem> listTreeItems = m_oMeasurementTree.DetermineActionsForID(nID, true);

            foreach (MeasurementTree.TreeItem treeItem in listTreeItems)
            {
                MeasurementParams oParams = oParamExtractor.ExtractParam(treeItem);
                // Every parameter gets Key "Barcode" and Value sParam, so the original keys are
                // lost. Two items with 3 params each give six identical "Barcode" entries carrying
                // sParam.
                foreach (MeasurementParam p in oParams)
                {
                    p.Value = sParam;
                    p.Key = "Barcode";
                }
                oSection.MeasurementParamList.AddParamRange(oParams);
            }

            return oSection;
        }

        /// <summary>
        /// Builds a section from whatever DetermineUnprocessedActions returns from the tree; the
        /// tree is shared by all proxy calls on this instance.
        /// </summary>
        public MeasurementSectionImpl CreateMeasurementProxyForUnprocessedActions(GarlarioReaderDefinition oDefinitions)
        {
            MeasurementSectionImpl oSection = new MeasurementSectionImpl(GetPlateDef(), GarlarioFile, oDefinitions, m_bHasHeating, m_bSimulation);

            ParamExtractor oParamExtractor = new ParamExtractor(m_bUseInvariantCulture);

            List<MeasurementTree.TreeItem> listTreeItems = m_oMeasurementTree.DetermineUnprocessedActions();

            foreach (MeasurementTree.TreeItem treeItem in listTreeItems)
            {
                MeasurementParams oParams = oParamExtractor.ExtractParam(treeItem);
                oSection.MeasurementParamList.AddParamRange(oParams);
            }

            return oSection;
        }

        /// <summary>
        /// Determine the plate definition
        /// </summary>
        private void DeterminePlateDefinition(GarlarioFile oGarlarioFile)
        {
            // Determine the plate definition from the cycle assigned to the manual mode
            CyclePlate oPlateCycle = null;
            GarlarioMeasurement oGarlarioMeasurement = oGarlarioFile.DocumentContent as GarlarioMeasurement;
            if (null != oGarlarioMeasurement)
            {
                foreach (object oAction in oGarlarioMeasurement.Actions)
                {
                    MeasurementManualCycle oManualCycles = oAction as MeasurementManualCycle;
                    if (null != oManualCycles)
                    {
                        foreach (object oCycle in oManualCycles.Actions)
                        {
                            oPlateCycle = oCycle as CyclePlate;
                            if (null != oPlateCycle)
                            {
                                m_sPlateName = oPlateCycle.PlateName;
                                // The stored name gets ".pdfx" appended. It is set even when the
                                // cycle carries its own definition, and GetGlobalParameterValue
                                // shows it in brackets.
                                m_sPlateName += ".pdfx";
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            // Determine the plate definition from the cycle
            if (null != oPlateCycle)
            {
                // Determine the plate definition from the measurement
                if (null != oPlateCycle.PlateDefinition)
                {
                    m_oPlateDef = oPlateCycle.PlateDefinition;
                }
                else
                {
                    FileHandling fileHandling = new FileHandling();
                    string sPlateDefsRootPath = fileHandling.PlateDefinitionFolder;
                    string sPathName = Path.Combine(sPlateDefsRootPath, m_sPlateName);
                    GarlarioFile oGarlarioFileInMeas = FileHandling.Load(sPathName);
                    m_oPlateDef = oGarlarioFileInMeas.DocumentContent as GarlarioPlateDefinition;
                }
            }
        }

        /// <summary>
        /// Determine the cuvette definition
        /// </summary>
        private void DetermineCuvetteDefinition(GarlarioFile oGarlarioFile)
        {
            // Determine the cuvette definition from the cycle assigned to the manual mode
            CycleCuvette oPlateCycle = null;
            GarlarioMeasurement oGarlarioMeasurement = oGarlarioFile.DocumentContent as GarlarioMeasurement;
            if (null != oGarlarioMeasurement)
            {
                foreach (object oAction in oGarlarioMeasurement.Actions)
                {
                    MeasurementCuvetteManualCycle oManualCycles = oAction as MeasurementCuvetteManualCycle;
                    if (null != oManualCycles)
                    {
                        foreach (object oCycle in oManualCycles.Actions)
                        {
                            oPlateCycle = oCycle as CycleCuvette;
                            if (null != oPlateCycle)
                            {
                                m_sCuvetteName = oPlateCycle.CuvetteName;
                                m_sCuvetteName += ".pdfx";
                                break;
                            }
                        }
                        break;
                    }
                }
            }

            // Determine the cuvette definition from the cycle
            if (null != oPlateCycle)
            {
                // Determine the cuvette definition from the measurement
                if (null != oPlateCycle.PlateDefinition)
                {
                    m_oCuvetteDef = oPlateCycle.PlateDefinition;
                }
                else
                {
                    // The cuvette file is looked up in the same plate definition folder, named
                    // after CuvetteName plus ".pdfx".
                    FileHandling fileHandling = new FileHandling();
                    string sPlateDefsRootPath = fileHandling.PlateDefinitionFolder;
                    string sPathName = Path.Combine(sPlateDefsRootPath, m_sCuvetteName);
                    GarlarioFile oGarlarioFileInMeas = FileHandling.Load(sPathName);
                    m_oCuvetteDef = oGarlarioFileInMeas.DocumentContent as GarlarioPlateDefinition;
                }
            }
        }

        /// <summary>
        /// Appends at the end, so the section added last is the one GetActualMeasurement returns.
        /// </summary>
        public void AddMeasurement(MeasurementSectionImpl oMeas)
        {
            m_oGarlarioMeasurements.Add(oMeas);
        }

        /// <summary>
        /// Only the upper bound is checked here; for a negative index the ArrayList indexer throws
        /// ArgumentOutOfRangeException itself.
        /// </summary>
        public MeasurementSectionImpl GetMeasurement(int nIndex)
        {
            if (nIndex >= m_oGarlarioMeasurements.Count)
                throw new ArgumentOutOfRangeException();
            return (MeasurementSectionImpl)m_oGarlarioMeasurements[nIndex];
        }

        /// <summary>
        /// Returns the most recently added section, or null when none have been added.
        /// </summary>
        public MeasurementSectionImpl GetActualMeasurement()
        {
            if (m_oGarlarioMeasurements.Count > 0)
                return (MeasurementSectionImpl)m_oGarlarioMeasurements[m_oGarlarioMeasurements.Count - 1];

            return null;
        }

        /// <summary>
        /// Disposes every stored section and then empties the list. Any exception is swallowed; if
        /// one occurs, Clear is not reached and the list keeps all its entries.
        /// </summary>
        public void RemoveAllMeasurements()
        {
            try
            {
                foreach(object oMeas in m_oGarlarioMeasurements)
                {
                   MeasurementSectionImpl section = oMeas as MeasurementSectionImpl;
                   section.Dispose();
                }
                m_oGarlarioMeasurements.Clear();
            }
            catch(Exception)
            {}
        }

        #region IReaderDataProvider interface
        /// <summary>
        /// Get the timestamp of the measurement results
        /// </summary>
        public DateTime GetTime()
        {
            return m_oMeasResults.TimeStamp;
        }

        /// <summary>
        /// Get additional microplate reader settings
        /// </summary>
        public object GetSetting(string setting)
        {
            return m_oConfigHashTable[setting];
        }

        /// <summary>
        /// set additional microplate reader settings
        /// </summary>
        public void SetSetting(string setting, string value)
        {
            m_oConfigHashTable[setting] = value;
        }

        /// <summary>
        /// Get the information of the application
        /// </summary>

        public string GetApplicationInfo()
        {
            return ParamLocalization.APPLICATION_INFO;
        }

        /// <summary>
        /// Get the information of the instrument
        /// </summary>
        public string GetInstrumentInfo()
        {
            return ParamLocalization.DEVICE + ": " + m_oMeasResults.Device;
        }

        /// <summary>
        /// Get the device serial number of the instrument.
        /// </summary>
        public string GetInstrumentSNR()
        {
            return ParamLocalization.SERIAL_NR + ": " + m_oMeasResults.SerialNumber;
        }

        /// <summary>
        /// Get the serial number of the stacker
        /// </summary>
        /// <returns>null if S3 </returns>
        public string GetStackerSNR()
        {
            if (! S3)
            {
                string m_sStackerSNR = GetSetting("Stacker_Serial") as string;
                return ParamLocalization.STACKER_SERIAL_NR + m_sStackerSNR;
            }
            return null;
        }

        /// <summary>
        /// Get the SW version information of the instrument
        /// </summary>
        public string[] GetSWVersionInfo()
        {
            // First add all assemblies from Garlario.At.*
            ArrayList verList = new ArrayList();

            // The prefix test ignores case, so "garlario.at.x" also matches.
            foreach (string assemblyname in m_oAssemblies.Keys)
            {
                if (assemblyname.StartsWith("Garlario.At", true, CultureInfo.InvariantCulture))
                {
                    string value;
                    // The key comes from the dictionary's own Keys, so this lookup always
                    // succeeds.
                    if (m_oAssemblies.TryGetValue(assemblyname, out value))
                    {
                        verList.Add(assemblyname + ", " + value);
                    }
                }
            }

            String sGarlarioXfluorVersion = "";
            string xfluorVersion;
            // Without an "Garlario.At.XFluor" entry, the first element is an empty string. The
            // XFluor assembly also appears again in the sorted list below.
            if (m_oAssemblies.TryGetValue("Garlario.At.XFluor", out xfluorVersion))
            {
                sGarlarioXfluorVersion = "Garlario i-control , " + xfluorVersion;
            }

            // ArrayList.Sort uses the default comparer, which orders these strings
            // culture-sensitively.
            verList.Sort();

            string[] result = new string[verList.Count + 1];

            result[0] = sGarlarioXfluorVersion;
            verList.CopyTo(result, 1);

            return result;
        }

        /// <summary>
        /// Get the HW version information of the instrument; i.e. version of firmware
        /// </summary>
        public string[] GetHWVersionInfo()
        {
            ArrayList verList = new ArrayList();

            // add firmware info
            string hwVersion = ParamLocalization.FIRMWARE + ": ";
            foreach (Module module in m_oModules)
            {
                verList.Add(module.ShortName + ", " + module.Version);
                if (module.ShortName == "MAI")
                {
                    hwVersion += module.Version;
                }
            }

            string[] result = new string[verList.Count + 1];

            result[0] = hwVersion;
            verList.CopyTo(result, 1);

            return result;
        }

        /// <summary>
        /// Get the comment of the measurement results.
        /// </summary>
        public string GetComment()
        {
            return "";
        }

        /// <summary>
        /// Get the count of the global parameter list. It is the same as method: IMeasurementResult.GetGlobalParameterCount()
        /// </summary>
        public int GetGlobalParameterCount()
        {
            return m_oGlobalParams.Count;
        }

        /// <summary>
        /// Get the global parameter name
        /// </summary>
        public string GetGlobalParameterName(int index)
        {
            return (string)m_oGlobalParams[index];
        }

        /// <summary>
        /// Get the global parameter value
        /// </summary>
        public string GetGlobalParameterValue(int index)
        {
            string result = "";
            string param = (string) m_oGlobalParams[index];
            if (param == ParamLocalization.GLOBALPARAM_USER)
            {
                result = this.MeasurementResults.Initiator;
            }
            else if (param == ParamLocalization.GLOBALPARAM_PLATE)
            {
                if (null != m_oPlateDef)
                {
                    // Example: manufacturer "M", 8 rows and 12 columns, file "P.pdfx" gives "M 96
                    // <shape> Bottom <color> <material> <comment> [P.pdfx]", where the well count
                    // 8 * 12 = 96 is formatted with invariant digits.
                    string entry = m_oPlateDef.Manufacturer + " ";
                    int entries = m_oPlateDef.RectangleBaseDimensions.NROfRows * m_oPlateDef.RectangleBaseDimensions.NROfColumns;
                    entry += entries.ToString(NumberFormatInfo.InvariantInfo) + " ";
                    entry += m_oPlateDef.WellBaseDimensions.BottomShape + " Bottom ";
                    entry += m_oPlateDef.ColorDescription + " ";
                    entry += m_oPlateDef.Material + " ";
                    entry += m_oPlateDef.Comment;
                    result = entry + " [" + m_sPlateName + "]";
                }
            }
            else if (param == ParamLocalization.PARAM_CUVETTE)
            {
                if (null != m_oCuvetteDef)
                {
                    // For a cuvette only the manufacturer and a trailing space are reported.
                    string entry = m_oCuvetteDef.Manufacturer + " ";
                    result = entry;
                }
            }
            else if (param == ParamLocalization.GLOBALPARAM_SYSTEM)
            {
                result = this.MeasurementResults.SystemName;
            }
            return result;
        }

        public string GetGlobalParameterUnit(int index)
        {
            return "";
        }

        /// <summary>
        /// Get the count of the measurement section list. It is the same as method: IMeasurementResult.MeasurementSectionCount
        /// </summary>
        public int GetSectionCount()
        {
            return m_oGarlarioMeasurements.Count;
        }

        /// <summary>
        /// Get one measurement section.
        /// </summary>
        public IMeasurementSection GetSection(int sectionid)
        {
            return (IMeasurementSection)m_oGarlarioMeasurements[sectionid];
        }

        /// <summary>
        /// Maps a fixed, case-sensitive set of column identifiers to localized labels and returns
        /// "" for any other identifier.
        /// </summary>
        public string GetText(String sid)
        {
            string result = "";

            switch (sid)
            {
                case "Endpoint":
                    result = ParamLocalization.VALUE;
                    break;
                case "TimePerCycle":
                    result = ParamLocalization.TIME_S;
                    break;
                case "TimePerWell":
                    result = ParamLocalization.TIME_MS;
                    break;
                case "Temp":
                    result = ParamLocalization.TEMPERATURE;
                    break;
                case "CycleNo":
                    result = ParamLocalization.CYCLE_NR;
                    break;
                case "Wavelength":
                    result = ParamLocalization.WAVELENGTH;
                    break;
                case "Well":
                    result = ParamLocalization.WELL;
                    break;
                case "Cycles/Well":
                    result = ParamLocalization.CYCLES_WELL;
                    break;
                case "Wavelength/Well":
                    result = ParamLocalization.WAVELENGTH_WELL;
                    break;
            }

            return (result);
        }

        #endregion

        private MeasurementResults m_oMeasResults;
        private GarlarioPlateDefinition m_oPlateDef = null;
        private GarlarioPlateDefinition m_oCuvetteDef = null;
        private GarlarioFile m_oGarlarioFile = null;
        /// <summary>
        /// Holds MeasurementSectionImpl objects in the order they were added; RemoveAllMeasurements
        /// disposes them.
        /// </summary>
        private ArrayList m_oGarlarioMeasurements;

        private Dictionary<DictKey, List<MeasurementParam>> m_oActionDict = new Dictionary<DictKey, List<MeasurementParam>>();

        private ArrayList m_oGlobalParams;
        private Dictionary<string, string> m_oAssemblies;
        private ModuleList m_oModules;

        private bool m_bHasHeating;
        private bool m_bSimulation;
        /// <summary>
        /// Stays null when the reloaded file has null content; every CreateMeasurementProxy* call
        /// dereferences it.
        /// </summary>
        private MeasurementTree m_oMeasurementTree = null;

        /// <summary>
        /// Gets the ".pdfx" suffix once a plate cycle is found and stays "" otherwise.
        /// </summary>
        private string m_sPlateName = "";
        private string m_sCuvetteName = "";
        /// <summary>
        /// Created with the instance, so the constructor can add settings before any other field is
        /// set; keys are strings, and values set through SetSetting are strings.
        /// </summary>
        private Hashtable m_oConfigHashTable = new Hashtable();

        /// <summary>
        /// Passed to each new ParamExtractor when a proxy is created, so changing it only affects
        /// sections created afterwards.
        /// </summary>
        private bool m_bUseInvariantCulture;
        /// <summary>
        /// When true, GetStackerSNR returns null instead of a label.
        /// </summary>
        private bool m_bS3;
    }
}
