/*
 * Connects instruments through one InstrumentServer, holds a script, checks it and runs it on a
 * worker thread while the calling thread waits. A script comes in as XML, a file or a
 * GarlarioFile, and RunObjects can supply ready items in its place until a new script is set.
 * Check parses, links and validates the items against the first connected reader and stacker. Run
 * takes the resulting ActionList, sends a result header through McsManager, then runs the actions
 * between the reader's before- and after-script steps. Break, Continue and Stop reach the worker
 * from other threads through m_oRunThread; static members give the actions the exception mode and
 * process-wide objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Instrument.Server;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Settings;
using Garlario.At.Stacker.Server;

namespace Garlario.At.Measurement
{
    /// <summary>
    /// The measurement server: connects a reader (and stacker) through the instrument server, takes
    /// a script, parses, links and validates it against the reader's definitions and runs it.
    /// Results go out through McsManager. Run blocks until the script has ended; the script runs on
    /// a worker thread, so Stop (from another thread) can abort it.
    /// </summary>
    public class MeasurementServer : IMeasurementServer
    {
        #region static members used by the actions
        /// <summary>
        /// Static, so it is shared by every server in the process; the ExceptionMode setter called
        /// last, on any instance, determines it.
        /// </summary>
        private static string m_sGlobalExceptionMode = EXCEPTIONMODE.AllExceptions;
        private static bool m_bAllowLogLevelAdjustment = true;
        /// <summary>
        /// Lives for the whole process; every access locks the dictionary, so calls from the run
        /// thread and other threads don't interleave.
        /// </summary>
        private static readonly Dictionary<string, object> m_oGlobalObjects = new Dictionary<string, object>();

        /// <summary>
        /// Exception mode of the running server, '|'-separated options (see EXCEPTIONMODE).
        /// </summary>
        public static string GlobalExceptionMode
        {
            get { return m_sGlobalExceptionMode; }
        }

        /// <summary>
        /// Allows the measurements to lower the log level while many reads are logged.
        /// </summary>
        public static bool AllowLogLevelAdjustment
        {
            get { return m_bAllowLogLevelAdjustment; }
        }

        /// <summary>
        /// Objects kept for the life of the process, across runs (e.g. cuvette blanks).
        /// </summary>
        public static void SetGlobalObject(string key, object value)
        {
            lock (m_oGlobalObjects)
            {
                // Assigning through the indexer overwrites an existing key instead of throwing.
                m_oGlobalObjects[key] = value;
            }
        }

        public static object GetGlobalObject(string key)
        {
            lock (m_oGlobalObjects)
            {
                object value;
                // A missing key yields null, so a stored null cannot be told apart from no entry;
                // IsCuvetteBlanked treats null as not blanked.
                return m_oGlobalObjects.TryGetValue(key, out value) ? value : null;
            }
        }

        public static void RemoveGlobalObject(string key)
        {
            lock (m_oGlobalObjects)
            {
                // Removing a key that isn't present does nothing.
                m_oGlobalObjects.Remove(key);
            }
        }
        #endregion

        private static readonly MeasurementLogging m_oLogging = new MeasurementLogging();

        private InstrumentServer m_oInstrumentServer;
        /// <summary>
        /// Replaced, not cleared, by Connect and Disconnect; ConnectedReader and ConnectedStacker
        /// search it on every call.
        /// </summary>
        private InstrumentsOnPort m_oConnectedInstruments = new InstrumentsOnPort();
        private GarlarioFile m_oScript;
        /// <summary>
        /// Items given to RunObjects; while not null, Check uses them instead of the script's
        /// actions.
        /// </summary>
        private IList m_oRunObjects;
        private string m_sExceptionMode = EXCEPTIONMODE.AllExceptions;
        private readonly ExceptionListeners m_oExceptionListeners = new ExceptionListeners();
        private readonly ExternalActionListeners m_oExternalActionListeners = new ExternalActionListeners();
        /// <summary>
        /// Set only while Run waits on the worker and null otherwise, which makes Break, Continue
        /// and Stop do nothing.
        /// </summary>
        private Thread m_oRunThread;
        private AppSettings m_oAppSettings;
        private AppSettings m_oUserSettings;

        public MeasurementServer()
        {
        }

        /// <summary>
        /// Application and user settings the instrument server reads and writes (the last
        /// connection, the choices of the connect dialog); the caller loads and saves them.
        /// </summary>
        public AppSettings AppSettings
        {
            set { m_oAppSettings = value; }
        }

        public AppSettings UserSettings
        {
            set { m_oUserSettings = value; }
        }

        #region connection
        public bool Connect(InstrumentConnectionMethod method, string sFilter, IWin32Window parent)
        {
            // The InstrumentServer is created once and reused by later connects.
            if (m_oInstrumentServer == null)
            {
                m_oInstrumentServer = new InstrumentServer();
            }
            // Settings are pushed on every connect, so values assigned after an earlier connect
            // take effect.
            m_oInstrumentServer.AppSettings = m_oAppSettings;
            m_oInstrumentServer.UserSettings = m_oUserSettings;
            // The list is replaced before connecting, so a failed connect leaves no instruments
            // from a previous one.
            m_oConnectedInstruments = new InstrumentsOnPort();
            List<InstrumentOnPort> oInstruments = m_oInstrumentServer.Connect(method, sFilter, parent);
            if (oInstruments != null)
            {
                m_oConnectedInstruments.AddRange(oInstruments);
            }
            if (ConnectedReader != null)
            {
                // Reader definitions are initialised from the connected reader's information
                // before any script is checked.
                ReaderDefinitions.Instance.Initialize(ConnectedReader.Information);
            }
            // True when any instrument, reader or stacker, was connected.
            return m_oConnectedInstruments.Count > 0;
        }

        public bool Connect(InstrumentConnectionMethod method, string sFilter)
        {
            return Connect(method, sFilter, null);
        }

        public void Disconnect(bool saveSettings)
        {
            if (m_oInstrumentServer != null)
            {
                m_oInstrumentServer.Disconnect(saveSettings);
            }
            // The list is emptied even when no instrument server was ever created.
            m_oConnectedInstruments = new InstrumentsOnPort();
        }

        public string ConnectionInfo
        {
            get { return ConnectedReader != null ? ConnectedReader.Information.GetInstrumentConnectionString() : ""; }
        }

        public string InstrumentConfiguration
        {
            get { return ConnectedReader != null ? ConnectedReader.Information.GetInstrumentModuleList().ToString() : ""; }
        }

        public InstrumentsOnPort ConnectedInstruments
        {
            get { return m_oConnectedInstruments; }
        }

        /// <summary>
        /// No stacker server is offered; a connected stacker is driven through ConnectedStacker.
        /// </summary>
        public IStackerServer StackerServer
        {
            get { return null; }
        }

        public IReader ConnectedReader
        {
            get
            {
                // Returns the first instrument that implements IReader, in connection order, or
                // null when there is none.
                foreach (InstrumentOnPort oInstrument in m_oConnectedInstruments)
                {
                    IReader oReader = oInstrument.Instrument as IReader;
                    if (oReader != null)
                    {
                        return oReader;
                    }
                }
                return null;
            }
        }

        public IStacker ConnectedStacker
        {
            get
            {
                // Returns the first instrument that implements IStacker, in connection order, or
                // null when there is none.
                foreach (InstrumentOnPort oInstrument in m_oConnectedInstruments)
                {
                    IStacker oStacker = oInstrument.Instrument as IStacker;
                    if (oStacker != null)
                    {
                        return oStacker;
                    }
                }
                return null;
            }
        }
        #endregion

        #region script
        public string ActionsAsString
        {
            get { return m_oScript != null ? FileHandling.SaveXml(m_oScript) : ""; }
            // A string that does not load as a GarlarioFile leaves the script null.
            set { ActionsAsObjects = FileHandling.LoadXml(value) as GarlarioFile; }
        }

        public GarlarioFile ActionsAsObjects
        {
            get { return m_oScript; }
            set
            {
                m_oScript = value;
                // Assigning any script drops the items from RunObjects, so the next run uses this
                // script.
                m_oRunObjects = null;
            }
        }

        public string ActionsAsFile
        {
            set { ActionsAsObjects = FileHandling.Load(value); }
        }

        public string ExceptionMode
        {
            get { return m_sExceptionMode; }
            set
            {
                // Null falls back to AllExceptions; the value also becomes the static
                // GlobalExceptionMode that the actions read.
                m_sExceptionMode = value ?? EXCEPTIONMODE.AllExceptions;
                m_sGlobalExceptionMode = m_sExceptionMode;
            }
        }
        #endregion

        #region validation
        public bool IsValid(ValidationLevel validationLevel)
        {
            // Only Error or Fatal messages make the script invalid; other message types pass.
            return !HasErrors(Validate(validationLevel));
        }

        public ValidationMessages Validate(ValidationLevel validationLevel)
        {
            ActionList oActions;
            return Check(validationLevel, out oActions);
        }

        /// <summary>
        /// Validates the script file; returns the messages, one a line (empty when there is none).
        /// </summary>
        public string ValidateFile(string sFilename)
        {
            // The current script and run objects are saved, because ActionsAsFile replaces the
            // script and clears the run objects.
            GarlarioFile oScript = m_oScript;
            IList oRunObjects = m_oRunObjects;
            ActionsAsFile = sFilename;
            try
            {
                return MessagesText(Validate(ValidationLevel.Error));
            }
            finally
            {
                // Restored in finally, so the loaded script survives a validation that throws.
                m_oScript = oScript;
                m_oRunObjects = oRunObjects;
            }
        }

        private static string MessagesText(ValidationMessages oMessages)
        {
            StringBuilder oText = new StringBuilder();
            foreach (ValidationMessage oMessage in oMessages)
            {
                // AppendLine adds the environment newline after each message, so the result ends
                // with a newline whenever there is a message.
                oText.AppendLine(oMessage.ToString());
            }
            return oText.ToString();
        }

        private static bool HasErrors(ValidationMessages oMessages)
        {
            return oMessages.Exists(m => m.Type == ValidationMessageType.Error || m.Type == ValidationMessageType.Fatal);
        }

        /// <summary>
        /// Parses, links and validates the script against the connected reader's definitions.
        /// </summary>
        private ValidationMessages Check(ValidationLevel eLevel, out ActionList oActions)
        {
            ValidationMessages oMessages = new ValidationMessages();
            oActions = new ActionList();
            IList oItems = m_oRunObjects;
            // Run objects take priority; the script's actions are used only when no run objects
            // are set and the script holds a GarlarioMeasurement.
            if (oItems == null && m_oScript != null && m_oScript.DocumentContent is GarlarioMeasurement)
            {
                oItems = ((GarlarioMeasurement)m_oScript.DocumentContent).Actions;
            }
            if (oItems == null || oItems.Count == 0)
            {
                // With nothing to check, only this message is returned and oActions stays empty.
                AddValidationValue(oMessages, "ValidationMessageNoActionsFound", ValidationValues.I_NO_ACTIONSFOUND, eLevel);
                return oMessages;
            }

            ParseState oParseState = new ParseState();
            oParseState.Reader = ConnectedReader;
            oParseState.Stacker = ConnectedStacker;
            oParseState.ScriptParser = new ScriptParser();
            oParseState.ScriptLinker = new ScriptLinker();
            // Parse fills oActions from the items through a DefaultFactory, then Link runs on the
            // parsed list; both run even when Reader and Stacker in the state are null.
            oMessages.AddRange(oActions.Parse(oParseState, null, null, new DefaultFactory(), oItems, oActions));
            oMessages.AddRange(oActions.Link(oParseState));

            ValidateState oValidateState = new ValidateState();
            oValidateState.Reader = ConnectedReader;
            oValidateState.Stacker = ConnectedStacker;
            oValidateState.ScriptValidator = new ScriptValidator();
            oValidateState.ValidationLevel = eLevel;
            // Without a reader or its definition, validation is skipped and a message is added;
            // the parsed and linked actions still go back through oActions.
            if (ConnectedReader == null || oValidateState.ReaderDefinition == null)
            {
                AddValidationValue(oMessages, "ValidationMessageNoReaderDefinitionsLoaded", ValidationValues.I_NOREADERDEFINITIONFOUND, eLevel);
                return oMessages;
            }
            oMessages.AddRange(oActions.Validate(oValidateState));
            return oMessages;
        }

        private static void AddValidationValue(ValidationMessages oMessages, string sName, int iID, ValidationLevel eLevel)
        {
            // The message text and type come from ValidationValues for the given name, id and
            // level.
            ValidationValue vv = ValidationValues.GetValidationValue(sName, iID, eLevel);
            oMessages.Add(new ServerValidationMessage(vv));
        }
        #endregion

        #region run
        [Obsolete("Run() has been deprecated. Please use Run(Guid uid) instead.")]
        public void Run()
        {
            // Each call gets a new Guid, so the results of separate runs are not tied together.
            Run(Guid.NewGuid());
        }

        /// <summary>
        /// Runs the script; all results carry uid as their Guid. A script with errors is refused
        /// unless the exception mode holds NoValidationExceptions. An exception of the run goes to
        /// the exception listeners, or is thrown when there is none.
        /// </summary>
        public void Run(Guid uid)
        {
            // Collects an error from either the checks here or the worker thread; it is handled
            // once, after the try.
            Exception oError = null;
            try
            {
                ActionList oActions;
                ValidationMessages oMessages = Check(ValidationLevel.Error, out oActions);
                // Errors block the run unless the exception mode contains NoValidationExceptions;
                // in that case the parsed actions run despite them.
                if (HasErrors(oMessages) && !HasExceptionMode(EXCEPTIONMODE.NoValidationExceptions))
                {
                    // The exception message is the whole message list, one message per line.
                    throw new MeasurementException(MessagesText(oMessages));
                }

                RunState oState = new RunState(uid);
                oState.Reader = ConnectedReader;
                oState.Stacker = ConnectedStacker;
                oState.ExtActionListeners = m_oExternalActionListeners;

                // the run header: the result output starts on it (application, instrument, date)
                if (ConnectedReader != null)
                {
                    // The description is empty when the script is not a GarlarioMeasurement or has
                    // no MeasurementInfo; a RunObjects run takes it from the script assigned last.
                    GarlarioMeasurement oMeasurement = m_oScript != null ? m_oScript.DocumentContent as GarlarioMeasurement : null;
                    MeasurementResults oHeader = new MeasurementResults(uid);
                    oHeader.Initiator = Environment.UserName;
                    oHeader.Description = oMeasurement != null && oMeasurement.MeasurementInfo != null ? oMeasurement.MeasurementInfo.Description : "";
                    oHeader.VersionInfo = ConnectedReader.Information.GetInstrumentVersion();
                    oHeader.TimeStamp = DateTime.Now;
                    oHeader.SystemName = MeasurementResults.HostName;
                    // Device is the name and serial joined by '/', the same form IsCuvetteBlanked
                    // uses by default.
                    oHeader.Device = ConnectedReader.Information.GetInstrumentName() + "/" + ConnectedReader.Information.GetInstrumentSerial();
                    oHeader.SerialNumber = ConnectedReader.Information.GetInstrumentSerial();
                    McsManager.GetMcs().SendMessage(oHeader);
                }

                // The delegate writes oError, and the calling thread reads it only after Join, so
                // the worker's error is seen once the worker has ended.
                m_oRunThread = new Thread(delegate()
                {
                    try
                    {
                        RunActions(oState, oActions);
                    }
                    catch (ThreadAbortException e)
                    {
                        // ResetAbort cancels the abort; without it the ThreadAbortException would
                        // be raised again at the end of this catch and the error would not be
                        // recorded.
                        Thread.ResetAbort();
                        oError = MeasurementException.MeasurementAbortException(e);
                    }
                    catch (Exception e)
                    {
                        oError = e;
                    }
                });
                m_oRunThread.Name = "Measurement Server Run";
                // The worker takes the caller's cultures, so formatting and localised text in the
                // actions match the calling thread.
                m_oRunThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                m_oRunThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                m_oRunThread.Start();
                // Join blocks Run until the script ends or is aborted, so Break, Continue and Stop
                // must come from another thread.
                m_oRunThread.Join();
                // Cleared so that Break, Continue and Stop do nothing once the run is over.
                m_oRunThread = null;
            }
            catch (Exception e)
            {
                // Catches failures of the checks, the validation exception above and errors while
                // building the header or starting the thread.
                oError = e;
            }

            if (oError != null)
            {
                m_oLogging.Error("Measurement run failed: " + oError.Message);
                // Without exception listeners the error goes to the caller: a MeasurementException
                // is thrown as it is, and anything else is wrapped.
                if (m_oExceptionListeners.Count == 0)
                {
                    throw (oError is MeasurementException) ? oError : MeasurementException.InnerExceptionWrapper(oError);
                }
                // With listeners registered, they receive the error and Run returns normally.
                m_oExceptionListeners.NotifyAll(this, oError);
            }
        }

        private static void RunActions(RunState oState, ActionList oActions)
        {
            if (oState.Reader != null)
            {
                // The before- and after-script steps run only when a reader is connected.
                oState.Reader.PerformBeforeScript();
            }
            try
            {
                oActions.Run(oState);
            }
            finally
            {
                if (oState.Reader != null)
                {
                    // Inside finally, so the after-script step also runs when an action throws or
                    // the thread is aborted.
                    oState.Reader.PerformAfterScript();
                }
            }
        }

        private bool HasExceptionMode(string sOption)
        {
            // Options are split on '|', empty entries are dropped, and the comparison ignores
            // case: a mode of "a||B" matches the option "b".
            foreach (string sMode in m_sExceptionMode.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (String.Compare(sMode, sOption, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void Break()
        {
            // Copied to a local because Run clears the field on another thread when the worker
            // ends.
            Thread oThread = m_oRunThread;
            if (oThread != null)
            {
                oThread.Suspend();
            }
        }

        public void Continue()
        {
            Thread oThread = m_oRunThread;
            // Resumes only a suspended worker, so calling Continue on a running one does nothing.
            if (oThread != null && (oThread.ThreadState & ThreadState.Suspended) != 0)
            {
                oThread.Resume();
            }
        }

        /// <summary>
        /// Aborts a running script; Run returns and reports the abort.
        /// </summary>
        public void Stop()
        {
            Thread oThread = m_oRunThread;
            if (oThread != null)
            {
                // A suspended worker is resumed first, because Abort on a suspended thread throws
                // ThreadStateException in the caller instead of stopping the script.
                Continue();
                // The worker catches the ThreadAbortException, so Run reports a
                // MeasurementAbortException through its usual error path.
                oThread.Abort();
            }
        }

        public void RunXML(string xmlActions)
        {
            // Setting the script clears any run objects, so the actions from the XML are the ones
            // that run.
            ActionsAsString = xmlActions;
            Run(Guid.NewGuid());
        }

        /// <summary>
        /// Runs the given script items instead of the script's until another script is assigned.
        /// </summary>
        public void RunObjects(ArrayList lstActions)
        {
            // These items stay set after the run, so later runs use them again until a script is
            // assigned.
            m_oRunObjects = lstActions;
            Run(Guid.NewGuid());
        }
        #endregion

        #region listeners
        public void AddExceptionListener(ExceptionListener listener)
        {
            // Once any listener is registered, run errors go out as notifications instead of being
            // thrown by Run.
            m_oExceptionListeners.Add(listener);
        }

        public void RemoveExceptionListener(ExceptionListener listener)
        {
            m_oExceptionListeners.Remove(listener);
        }

        public void RemoveAllExceptionListeners()
        {
            m_oExceptionListeners.RemoveAll();
        }

        public void AddExternalActionListener(ExternalActionListener listener)
        {
            // A listener is added only once; adding the same one again is ignored.
            if (!m_oExternalActionListeners.Contains(listener))
            {
                m_oExternalActionListeners.Add(listener);
            }
        }

        public void RemoveExternalActionListener(ExternalActionListener listener)
        {
            m_oExternalActionListeners.Remove(listener);
        }

        public void RemoveAllExternalActionListeners()
        {
            m_oExternalActionListeners.Clear();
        }
        #endregion

        #region modules and blanks
        public PossibleModuleItems GetPossibleModuleList()
        {
            return GetPossibleModuleList(ConnectedReader != null ? ConnectedReader.Information : null);
        }

        /// <summary>
        /// Modules of the connected instrument with the given index (reader or stacker).
        /// </summary>
        public PossibleModuleItems GetPossibleModuleList(Int32 instrument)
        {
            IInformation oInfo = null;
            // The index follows the order of ConnectedInstruments. An index out of range, or an
            // instrument that is neither reader nor stacker, gives an empty list.
            if (instrument >= 0 && instrument < m_oConnectedInstruments.Count)
            {
                object oInstrument = m_oConnectedInstruments[instrument].Instrument;
                if (oInstrument is IReader)
                {
                    oInfo = ((IReader)oInstrument).Information;
                }
                else if (oInstrument is IStacker)
                {
                    oInfo = ((IStacker)oInstrument).Information;
                }
            }
            return GetPossibleModuleList(oInfo);
        }

        private static PossibleModuleItems GetPossibleModuleList(IInformation oInfo)
        {
            PossibleModuleItems oItems = new PossibleModuleItems();
            // Null information gives an empty list.
            if (oInfo != null)
            {
                foreach (Module oModule in oInfo.GetInstrumentModuleList())
                {
                    // Each module becomes one item carrying its long and short name.
                    oItems.Add(new PossibleModuleItem(oModule.LongName, oModule.ShortName));
                }
            }
            return oItems;
        }

        /// <summary>
        /// True when a blank of every label of the reading in xmlData is kept for the instrument
        /// (name/serial; the connected reader's when sInstrument is empty).
        /// </summary>
        public bool IsCuvetteBlanked(string xmlData, string sInstrument, out Dictionary<string, string> addInfo)
        {
            addInfo = new Dictionary<string, string>();
            GarlarioFile oFile = FileHandling.LoadXml(xmlData) as GarlarioFile;
            MeasurementReading oReading = oFile != null ? oFile.DocumentContent as MeasurementReading : null;
            // XML that does not load as a GarlarioFile holding a MeasurementReading gives false.
            if (oReading == null)
            {
                return false;
            }
            if (String.IsNullOrEmpty(sInstrument) && ConnectedReader != null)
            {
                // Defaults to name/serial of the connected reader, the same form as the run
                // header's Device; with no reader connected, the value stays as passed.
                sInstrument = ConnectedReader.Information.GetInstrumentName() + "/" + ConnectedReader.Information.GetInstrumentSerial();
            }
            bool bBlanked = false;
            foreach (ReadingLabel oLabel in oReading.ReadingLabels)
            {
                // The key combines the excitation wavelength, the hash of the label's ratio form
                // and the instrument.
                string sKey = AbsorbanceCuvetteMeasurementAction.CreateGlobalBlankKey(oLabel.ExFilter.Wavelength, new AbsorbanceRatioLabel(oLabel).GetHashCode(), sInstrument);
                if (GetGlobalObject(sKey) == null)
                {
                    // The first label without a stored blank ends the search with false.
                    return false;
                }
                bBlanked = true;
            }
            // A reading without labels leaves bBlanked false, so it counts as not blanked.
            return bBlanked;
        }
        #endregion
    }
}
