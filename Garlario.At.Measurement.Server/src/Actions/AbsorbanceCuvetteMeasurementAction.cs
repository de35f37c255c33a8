/*
 * Runs absorbance readings in a cuvette on an instrument reader: it parses the readings of a
 * script, prepares the reader, runs the scans and turns the reported data into well data sent to
 * MCS. Parsing records the first reading as the reference reading and counts the ratio readings;
 * that count picks single or multi measurement mode for the later steps. In multi mode each
 * reading's prepared reader state is kept per reading object and restored before the reading runs
 * again, while single mode prepares one active reading once. Prepare and scan results come back
 * through HandlePrepareData and HandleScanData, and each call dequeues one well data entry queued
 * before it. In "CUVETTE.BLANK" scripts valid blank results are stored as global objects under a
 * key built by CreateGlobalBlankKey, and other scripts look them up under the same key.
 */
#region using

using System;
using System.Collections.Generic;


using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common.Results;
using Garlario.At.Common;
using Garlario.At.Measurement.Server.Actions.Data;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;

using System.Diagnostics;

#endregion

namespace Garlario.At.Measurement.Server.Actions
{
    using Garlario.At.Common.Results;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Server;
using System.Collections.Generic;
using Garlario.At.Common;
using System;
using Garlario.At.Measurement.Server.Actions.Data;


    /// <summary>
    /// Cuvette absorbance action; Parse must run before any run-time method, because
    /// IsMultiMeasurement throws until the reading count is known.
    /// </summary>
    public class AbsorbanceCuvetteMeasurementAction : MeasurementCommon, IAbsorbanceMeasurementAction
    {
        #region members

        // Reference
        private ReadingFilter m_RefExcitationFilter;
        /// <summary>
        /// Read delay, read count and read rate of the reference reading's first label, copied in
        /// ParseItem and written to the reader by PrepareGlobalSettings.
        /// </summary>
        private int m_iRefReadDelay;
        private int m_iRefNumberOfReads;
        private int m_iRefTimeBetweenReads;
        /// <summary>
        /// Not read or written anywhere in this class.
        /// </summary>
        private List<Action> m_MeasurementActions = new List<Action>();
        /// <summary>
        /// Reader state captured after a "REF" prepare, keyed by the reading action object;
        /// RunActionOverGridPosition restores it instead of preparing again, and the kinetic
        /// terminate methods clear it so the next cycle prepares afresh.
        /// </summary>
        private Dictionary<object, System.Byte[]> m_RatioMeasurementStates = new Dictionary<object, System.Byte[]>();
        /// <summary>
        /// Number of ratio reading actions found by Parse; -1 means Parse has not run yet and makes
        /// IsMultiMeasurement throw.
        /// </summary>
        private int m_iNumberOfMeasurements = -1;
        /// <summary>
        /// Count of blank scans whose validation summary was not "VALID"; RunActionOverGridPosition
        /// resets it before each scan and checks it after, HandleScanData increments it.
        /// </summary>
        private int m_iInvalidScans = 0;
        #endregion

        #region constructors & finalizers

        /// <summary>
        /// The base class gets the fixed action name "ABSORBANCE_CUVETTE".
        /// </summary>
        public AbsorbanceCuvetteMeasurementAction()
            : base("ABSORBANCE_CUVETTE")
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Null if the base script object is not a MeasurementAbsorbance; Type is read from it in
        /// the blank handling.
        /// </summary>
        private MeasurementAbsorbance ScriptBase { get { return base.ScriptBase as MeasurementAbsorbance; } }

        /// <summary>
        /// True only with two or more ratio readings. Example: counts 0 or 1 give single mode,
        /// where one active reading is prepared once; 2 gives multi mode, where every reading keeps
        /// its own stored state.
        /// </summary>
        private bool IsMultiMeasurement
        {
            get
            {
                // Guards against use before Parse has set the count.
                if (m_iNumberOfMeasurements < 0)
                {
                    throw MeasurementException.ValueOutOfRange(m_iNumberOfMeasurements);
                }

                return (m_iNumberOfMeasurements > 1);
            }
        }

        #endregion

        #region methods

        #region IAbsorbanceMeasurementAction Members

        /// <summary>
        /// Parses the base action, then the child actions of the script into m_Actions, then counts
        /// ratio readings; ParseItem is reached for each child during the second step.
        /// </summary>
        public ValidationMessages Parse(IParseState oParseState,
                                        IAction oParsingParent,
                                        IAction oParent,
                                        IFactory classFactory,
                                        MeasurementAbsorbance oScriptBase)
        {
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

            // This call fills ReferenceReadingAction and the reference fields, through ParseItem,
            // before the count below is taken.
            messages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, oScriptBase.Actions, m_Actions));

            // count measurements where ratio reading actions are involved
            m_iNumberOfMeasurements = m_Actions.CountType(typeof(RatioReadingActionBase), ActionListCountType.Dirty);

            return messages;
        }

        #endregion

        #region MeasurementCommon Members

        /// <summary>
        /// Turns one script item into an action. Only items whose exact type is MeasurementReading
        /// become AbsorbanceCuvetteRatioReadingAction here; every other item, subclasses included,
        /// goes to the base parser.
        /// </summary>
        public override ValidationMessages ParseItem(IParseState oParseState,
                                                    IAction oParsingParent,
                                                    IAction oParent,
                                                    object oAction,
                                                    IFactory classFactory,
                                                    IActionList actions)
        {
            ValidationMessages oMessage = new ValidationMessages();

            Type type = oAction.GetType();
            if (type == typeof(MeasurementReading))
            {
                MeasurementReading recipeReading = oAction as MeasurementReading;

                AbsorbanceCuvetteRatioReadingAction measurementReadingAction = new AbsorbanceCuvetteRatioReadingAction();
                // The first reading parsed becomes the reference reading; later readings leave it
                // unchanged.
                if (!HasReferenceReadingAction)
                {
                    ReferenceReadingAction = measurementReadingAction;
                }
                // Parsing of the reading must happen before its first label is read below, since
                // the labels are built by this call.
                oMessage.AddRange(measurementReadingAction.Parse(oParseState, this, oParent, classFactory, recipeReading, null, null, null));

                // The reference settings come from label index 0 only; any further labels of the
                // reference reading do not affect the global settings.
                AbsorbanceRatioLabel absRatioLabel = measurementReadingAction[0] as AbsorbanceRatioLabel;
                // Only the reference reading sets these fields, so after parsing they hold the
                // values of the first reading parsed.
                if (ReferenceReadingAction == measurementReadingAction)
                {
                    // The excitation filter is later split into wavelength, bandwidth, attenuation
                    // and usage in PrepareGlobalSettings.
                    m_RefExcitationFilter = absRatioLabel.ExFilter;
                    m_iRefReadDelay = absRatioLabel.Timing.ReadDelay;
                    m_iRefNumberOfReads = absRatioLabel.Settings.Number;
                    m_iRefTimeBetweenReads = absRatioLabel.Settings.Rate;
                }

                // Readings are added in parse order, so the reference reading is the first reading
                // in the list.
                actions.Add(measurementReadingAction);
            }
            else
            {
                oMessage.AddRange(base.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions));
            }

            return oMessage;
        }

        /// <summary>
        /// Sets the reader to absorbance cuvette mode, loads the reference defaults and prepares
        /// the reference reading's settings; it does not run the "REF" prepare itself, RunPrepare
        /// does.
        /// </summary>
        public override void PrepareMeasurementMode(IRunState oState)
        {
            // Runs HandleScanData once with null, which returns at once, before any real scan data
            // arrives.
            InitiateJITPrecompiling();

            // Set the measurement mode
            IMeasurement oMeasurement = oState.Reader.Measurement;
            oMeasurement.SetMeasurementMode("ABS", "CUV");

            // Set Scan Configuration
            PrepareGlobalSettings(oState);

            // With no reading parsed there is no reference, and only the mode and global settings
            // are written.
            if (HasReferenceReadingAction)
            {
                PrepareReadingAction(oState, ReferenceReadingAction);
            }
        }

        /// <summary>
        /// Writes the reference reading's excitation, read delay, read count and read rate as
        /// defaults for every later scan.
        /// </summary>
        public override void PrepareGlobalSettings(IRunState oState)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;

            ITiming oTiming = oState.Reader.Timing;
            IReading oReading = oState.Reader.Reading;
            IGain oGain = oState.Reader.Gain;
            IExcitation oExcitation = oState.Reader.Excitation;
            IEmission oEmission = oState.Reader.Emission;

            // Set Scan Configuration
            oMeasurement.ResetScanSettings();
            // Clearing the active reading here means any reading is seen as not active afterwards,
            // so callers go on to prepare it.
            ClearActiveReadingAction();

            // Bandwidth and attenuation are converted to int for the reader call; the wavelength
            // is wrapped in a NumRange.
            oExcitation.SetPrepareExcitation(new NumRange(m_RefExcitationFilter.Wavelength),
                                             Convert.ToInt32(m_RefExcitationFilter.Bandwidth),
                                             Convert.ToInt32(m_RefExcitationFilter.Attenuation),
                                             m_RefExcitationFilter.Usage);

            oTiming.SetPrepareTime("READDELAY", m_iRefReadDelay);
            // Use this method as a global defaults only.
            // Invocation to RunScan may contain now gain configuration.
            // !! DO NOT USE oGain.SetPrepareGain() !! 
            oReading.SetPrepareRead("NUMBER", m_iRefNumberOfReads);
            oReading.SetPrepareRead("SPEED", m_iRefTimeBetweenReads);
        }

        /// <summary>
        /// Runs the reader's "REF" prepare for one reading, records how long it took, and either
        /// stores the resulting reader state for that reading (multi mode) or sets a fixed marker
        /// state (single mode).
        /// </summary>
        public override void RunPrepare(IRunState oState, RatioReadingActionBase reading)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;

            // generate provisional data for reference preparing, this is needed 
            // in order to reflect correct values in the results
            foreach (RatioReadingLabelBase label in reading)
            {
                // One provisional well data entry per wavelength of each label is queued, and
                // HandlePrepareData dequeues one per result. Example: labels with 3 and 1
                // wavelengths queue 4 entries, one for each prepare result expected.
                for (int i = 0; i < label.NumberOfWavelengths; ++i)
                {
                    // Position and index values are fixed, as the prepare has no real well; the
                    // cycle number comes from the run state.
                    EnqueueWellData(oState,
                                    reading,
                                    "ABS.PREPARE.REF",
                                    "PREPARE POSITION",
                                    0,
                                    0,
                                    1,
                                    oState.Cycles.ToString(),
                                    MeasurementWellData.NoAddDictionary,
                                    MeasurementWellData.NoAddInfo);
                }
            }

            // The base prepare runs after the queue is filled, so that queued entries exist before
            // prepare results arrive.
            base.RunPrepare(oState, reading);
            {
                // The tick counts around Prepare are scaled by 1000 and stored as start and
                // duration of the "PREPARE.REF" ticker, keyed by the reading's hash code.
                long ticksBeforePrepare = TimeoutTicker.TickCount;
                oMeasurement.Prepare("REF", this);
                long ticksAfterPrepare = TimeoutTicker.TickCount;

                oState.RunTickers.SetTicker(reading.GetHashCode(),
                                    "PREPARE.REF",
                                    new RunTicker((UInt64)(ticksBeforePrepare * 1000),
                                                                        ((ticksAfterPrepare - ticksBeforePrepare) * 1000)));


                // In multi mode the state must be captured right after this reading's prepare,
                // before another reading changes the reader.
                if (IsMultiMeasurement)
                {
                    m_MeasurementState = oMeasurement.ReceiveState();
                    // Replaces an earlier state for the same reading, so each reading object holds
                    // at most one stored state.
                    if (m_RatioMeasurementStates.ContainsKey(reading))
                    {
                        m_RatioMeasurementStates[reading] = m_MeasurementState;
                    }
                    else
                    {
                        m_RatioMeasurementStates.Add(reading, m_MeasurementState);
                    }
                }
                else
                {
                    // set dummy value for measurement state
                    // in order to distinguish for the Run process that we are
                    // using the active reference reading action without
                    // using the state
                    m_MeasurementState = new byte[] { 68, 85, 77, 77, 89 };
                }
            }
        }

        /// <summary>
        /// In multi mode a reading that is not the active one is prepared with the global defaults
        /// and its own settings, then with "NOREF", meaning no new reference prepare; in single
        /// mode readings are not prepared here at all.
        /// </summary>
        protected override void PrepareAction(object oAction, IRunState oState, IActionList actionList)
        {
            Type _type = oAction.GetType();

            if (_type == typeof(AbsorbanceCuvetteRatioReadingAction))
            {
                if (IsMultiMeasurement)
                {

                    AbsorbanceCuvetteRatioReadingAction reading = oAction as AbsorbanceCuvetteRatioReadingAction;
                    if (!IsActiveReadingAction(reading))
                    {
                        PrepareGlobalSettings(oState);
                        // The "NOREF" prepare runs only when PrepareReadingAction returns true.
                        if (PrepareReadingAction(oState, reading))
                        {
                            IMeasurement oMeasurement = oState.Reader.Measurement;
                            oMeasurement.Prepare("NOREF", this);
                        }
                    }
                }
            }
            else
            {
                // Every action type other than the cuvette ratio reading is handled by the base
                // class.
                base.PrepareAction(oAction, oState, actionList);
            }
        }

        #endregion

        /// <summary>
        /// New well data is tagged with the MCS guid of this action.
        /// </summary>
        public override MeasurementWellData NewWellData()
        {
            return new AbsorbanceWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(Guid uid)
        {
            return new AbsorbanceWellData(uid);
        }

        /// <summary>
        /// On-the-fly scan over range is allowed only when the list has exactly one action, of
        /// exact type AbsorbanceCuvetteRatioReadingAction, no well is excluded, the reading is no
        /// scan and has one read per well; then the base flag decides.
        /// </summary>
        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            // For ABSORBANCE CUVETTE measurements overriding is only allowed
            // for one ratio reading ONLY (No other actions are allowed!)
            if (actionList.Count == 1 && actionList[0].GetType() == typeof(AbsorbanceCuvetteRatioReadingAction))
            {
                // Any excluded well rules out on-the-fly scanning.
                if (oState.ExcludedWells.Count > 0)
                {
                    return false;
                }

                AbsorbanceCuvetteRatioReadingAction rr = actionList[0] as AbsorbanceCuvetteRatioReadingAction;
                if (rr.IsScan)
                {

                    // do not allow overriding scan actions
                    return false;
                }

                if (rr.IsMultipleReadsPerWell(oState))
                {
                    // do not allow overriding multiple reads
                    // per well actions
                    return false;
                }

                return IsOnTheFlyScanAllowed;
            }
            else
            {
                // Lists with more than one action, none, or another action type are always
                // refused.
                return false;
            }
        }

        /// <summary>
        /// Grid moves do nothing for this action, so walking the grid causes no X or Y motion of
        /// the reader.
        /// </summary>
        protected override void MoveToXPosition(IRunState oState, int iX) { }

        protected override void MoveToYPosition(IRunState oState, int iY) { }

        protected override void MoveToXYPosition(IRunState oState, int iX, int iY) { }

        /// <summary>
        /// Runs one cuvette ratio reading for a grid item: prepares it when needed, runs the scan,
        /// handles blank storage for blank scripts, then tells MCS the cuvette reading is finished.
        /// Other action types go to the base class.
        /// </summary>
        public override void RunActionOverGridPosition(IRunState oState, object oAction, GridPathItem item, IActionList actionList)
        {
            Type _type = oAction.GetType();

            if (_type == typeof(AbsorbanceCuvetteRatioReadingAction))
            {
                AbsorbanceCuvetteRatioReadingAction reading = oAction as AbsorbanceCuvetteRatioReadingAction;

                IMovementReader oMovement = oState.Reader.Movement;
                IMeasurement oMeasurement;

                // Multi mode: each reading prepares itself when it is not the active reading,
                // restoring a stored state if one exists.
                if (IsMultiMeasurement)
                {

                    if (!IsActiveReadingAction(reading))
                    {
                        // Always true at this point, as the outer branch already checked it.
                        if (IsMultiMeasurement)
                        {
                            PrepareGlobalSettings(oState);
                        }

                        if (PrepareReadingAction(oState, reading))
                        {
                            oMeasurement = oState.Reader.Measurement;

                            // With a stored state the reader is restored and given only a "NOREF"
                            // prepare; without one, RunPrepare does a full "REF" prepare and
                            // stores the state for the next time.
                            if (m_RatioMeasurementStates.ContainsKey(reading))
                            {
                                m_MeasurementState = m_RatioMeasurementStates[reading];
                                oMeasurement.RestoreState(m_MeasurementState);
                                oMeasurement.Prepare("NOREF", this);
                            }
                            else
                            {
                                RunPrepare(oState, reading);
                            }
                        }
                    }
                }
                else
                {
                    // The first time or if we don't have any active reading action use this one as active
                    if (!HasActiveReadingAction)
                    {
                        ActiveReadingAction = reading;
                        RunPrepare(oState, reading);
                    }
                    else if (oMovement.IsCuvetteOut())
                    {
                        oMovement.CuvetteIn();
                    }
                }

                // Reset before the scan so the count below covers only invalid blank scans
                // reported for this scan.
                m_iInvalidScans = 0;
                RunScan(oState, reading, item);

                // The script type is compared in upper case, so "cuvette.blank" also matches.
                if (ScriptBase.Type.ToUpper() == "CUVETTE.BLANK")
                {
                    for (int i = 0; i < reading.Labels.Count; i++)
                    {
                        // Only labels with more than one wavelength are stored or removed here;
                        // single wavelength labels rely on the storing in HandleScanData.
                        if (reading[i].NumberOfWavelengths > 1)
                        {
                            int nHashCode = reading[i].GetHashCode();

                            // The instrument part of the key is the name and serial joined by "/".
                            string sInstrument = oState.Reader.Information.GetInstrumentName() + "/" +
                                                 oState.Reader.Information.GetInstrumentSerial();

                            // The key uses the label's filter wavelength and hash code, in the
                            // same format HandleScanData uses for its own key.
                            string key = CreateGlobalBlankKey(reading[i].ScriptBase.ExFilter.Wavelength,
                                                              nHashCode,
                                                              sInstrument);

                            // With no invalid blank scan, a new well data entry holding only the
                            // saving time is stored; with any invalid scan the key is removed, so
                            // no stale blank remains.
                            if (m_iInvalidScans == 0)
                            {
                                AbsorbanceWellData awd = (AbsorbanceWellData)NewWellData();

                                awd.DataDictionary.Add("SCAN.BLANK.SAVINGTIME", DateTime.Now);

                                Logging.Info("Save Cuvette Blanking Measurement for Range '" + key + "'");
                                MeasurementServer.SetGlobalObject(key, awd);
                            }
                            else
                            {
                                Logging.Info("Remove Cuvette Blanking Measurement for Range '" + key + " because partial INVALID");
                                MeasurementServer.RemoveGlobalObject(key);
                            }
                        }
                    }
                }

                // Inform MCS that we are done
                ActivityNotification oActivityNotification = new ActivityNotification(oState.RunGuid);
                oActivityNotification.ID = ID;
                oActivityNotification.TimeStamp = DateTime.Now;
                oActivityNotification.ActivityDictionary.Add("Cuvette_Current_Finished", "");
                McsManager.GetMcs().SendMessage(oActivityNotification);

                // Returning here keeps the base handling from running the same reading a second
                // time.
                return;
            }

            base.RunActionOverGridPosition(oState, oAction, item, actionList);
        }

        /// <summary>
        /// Moves the reader to the logical "MTP"/"HEATING" position before running the default
        /// absorbance cuvette checks; it always returns true, so the measurement always goes on.
        /// </summary>
        protected override bool RunBeforeMeasurement(IRunState oState)
        {
            Logging.Info("CHECKS before Absorbance Measurement");
            // check if heating is present
            // if not just home to initialize
            IMovementReader oMovement = oState.Reader.Movement;
            oMovement.MoveToLogicalPosition("MTP", "HEATING");

            IChecking oChecking = oState.Reader.Checking;
            oChecking.DefaultChecksBeforeMeasurement("ABS", "CUV");

            return true;
        }

        /// <summary>
        /// Runs the default checks for absorbance cuvette after the measurement.
        /// </summary>
        protected override void RunAfterMeasurement(IRunState oState)
        {
            Logging.Info("CHECKS after Absorbance Measurement");
            IChecking oChecking = oState.Reader.Checking;
            oChecking.DefaultChecksAfterMeasurement("ABS", "CUV");
        }

        /// <summary>
        /// Handles one prepare result: dequeues the next well data entry queued by RunPrepare,
        /// copies the required prepare values into it, sets run tickers and sends it to MCS. The
        /// data must be a Dictionary&lt;string, object&gt;; a missing required key throws
        /// MeasurementException.PrepareData naming that key.
        /// </summary>
        public override void HandlePrepareData(object data)
        {
            // NOTE: the structure of the prepare data, especially the sort order, must be kept in sync
            // with the definitions in ReaderInOut\ValidationPrepareHandling.cs

            if (data == null)
            {
                // just a cleanup call. Nothing to do here.
                return;
            }

            // The dequeue below happens before any key is checked, so a result that then throws
            // has still used up one queued entry.
            Dictionary<string, object> dic = data as Dictionary<string, object>;

            // Get well data from prepared data
            AbsorbanceWellData awd = DequeueWellData() as AbsorbanceWellData;

            // Add complete Data to well data object
            // comes from MeasurementServer::MakePreparedWellData
            object _o;
            int[] counts;

            // The label ID is 1-based, as the later ticker code subtracts 1 to index
            // ReadingAction.
            int iLabelID = -1;
            if (dic.TryGetValue("ABS.PREPARE.HEADER.LABEL", out _o))
            {
                iLabelID = (int)_o;
                awd.DataDictionary.Add("PREPARE.HEADER.LABEL", iLabelID);
                // LabelId must be set here; the ticker code below uses it.
                awd.LabelId = iLabelID;
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.HEADER.LABEL");
            }

            // The filter value is only logged and stored; no check is made against the label's
            // filter.
            if (dic.TryGetValue("ABS.PREPARE.HEADER.EXFILTER", out _o))
            {
                int iExFilter = (int)_o;
                string sInfo = string.Format("Prepare for Label={0}   Filter={1}", iLabelID, iExFilter);
                Logging.Info(sInfo);

                awd.DataDictionary.Add("PREPARE.HEADER.EXFILTER", iExFilter);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.HEADER.EXFILTER");
            }

            // Gain, dark and bright counts for both the measurement and reference channels are
            // required in turn; each is dumped to the log in hex, 12 values per line.
            if (dic.TryGetValue("ABS.PREPARE.MEASGAIN.COUNTS", out _o))
            {
                counts = (int[])_o;
                Logging.InfoDump("Prepare MeasGain Counts : ",
                                                          counts,
                                                          0,
                                                          counts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                // Gain counts are stored under ".VALUE" keys, while dark and bright counts keep
                // ".COUNTS" keys.
                awd.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", counts);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.MEASGAIN.COUNTS");
            }

            if (dic.TryGetValue("ABS.PREPARE.MEASDARK.COUNTS", out _o))
            {
                counts = (int[])_o;
                Logging.InfoDump("Prepare MeasDark Counts : ",
                                                          counts,
                                                          0,
                                                          counts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("PREPARE.MEASDARK.COUNTS", counts);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.MEASDARK.COUNTS");
            }

            if (dic.TryGetValue("ABS.PREPARE.MEASBRIGHT.COUNTS", out _o))
            {
                counts = (int[])_o;
                Logging.InfoDump("Prepare MeasBright Counts : ",
                                                          counts,
                                                          0,
                                                          counts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("PREPARE.MEASBRIGHT.COUNTS", counts);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.MEASBRIGHT.COUNTS");
            }


            if (dic.TryGetValue("ABS.PREPARE.REFGAIN.COUNTS", out _o))
            {
                counts = (int[])_o;
                Logging.InfoDump("Prepare RefGain Counts : ",
                                                          counts,
                                                          0,
                                                          counts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("PREPARE.REFGAIN.VALUE", counts);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.REFGAIN.COUNTS");
            }

            if (dic.TryGetValue("ABS.PREPARE.REFDARK.COUNTS", out _o))
            {
                counts = (int[])_o;
                Logging.InfoDump("Prepare RefDark Counts : ",
                                                          counts,
                                                          0,
                                                          counts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("PREPARE.REFDARK.COUNTS", counts);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.REFDARK.COUNTS");
            }

            if (dic.TryGetValue("ABS.PREPARE.REFBRIGHT.COUNTS", out _o))
            {
                counts = (int[])_o;
                Logging.InfoDump("Prepare RefBright Counts : ",
                                                          counts,
                                                          0,
                                                          counts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("PREPARE.REFBRIGHT.COUNTS", counts);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.REFBRIGHT.COUNTS");
            }

            // Without a prepare ticker the reading's ticker is set from the local tick count, and
            // the label ticker is not set.
            if (dic.TryGetValue("ABS.PREPARE.TICKER", out _o))
            {
                // tickers[0] is taken as seconds and scaled to milliseconds; example: 4 gives a
                // RunTicker of 4000.
                int[] tickers = (int[])_o;
                Logging.InfoDump("Prepare Tickers : ",
                                                          tickers,
                                                          0,
                                                          tickers.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("PREPARE.TICKER", tickers);

                // Convert form sec to ms
                int label = awd.LabelId - 1;
                // Example: LabelId 2 sets the ticker of ReadingAction[1] for the active well.
                awd.RunState.RunTickers.SetTicker(awd.ReadingAction[label].ID,
                                                  awd.RunState.ActiveWellName,
                                                  new RunTicker((UInt64)tickers[0] * 1000));

                // Also set ticker for reading action
                awd.RunState.RunTickers.SetTicker(awd.ReadingAction.ID,
                                                  awd.RunState.ActiveWellName,
                                                  new RunTicker((UInt64)tickers[0] * 1000));
            }
            else
            {
                // unable get timing from prepare results, than use own timer for now
                awd.RunState.RunTickers.SetTicker(awd.ReadingAction.ID,
                                                  awd.RunState.ActiveWellName,
                                                  RunTicker.TickCount);
            }

            // Prepare data carries a fixed "VALID" validation, as no validation result is read for
            // it.
            string[] validation = {"VALID"}; // Prepared data always valid
            awd.DataDictionary.Add("PREPARE.VALIDATION", validation);

            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug("MCS Sending Prepare Well Data for: " + awd.RunState.ActiveWellName);
            }

            // Send Data
            McsManager.GetMcs().SendMessage(awd);

            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug("MCS Sending done. Return to Scan Data");
            }
        }

        /// <summary>
        /// Any call throws, so this action does not support that queue cleanup.
        /// </summary>
        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in AbsorbanceCuvetteAction.");
        }

        /// <summary>
        /// DataHandling callback which is called when the reading result
        /// is reported from the data thread
        /// </summary>
        /// <param name="data">data object containing the reading result</param>
        public override void HandleScanData(object data)
        {
            // NOTE: the structure of the scan data, especially the sort order, must be kept in sync
            // with the definitions in ReaderInOut\ValidationScanHandling.cs


            if (data == null)
            {
                // Null is what InitiateJITPrecompiling passes; returning before the dequeue leaves
                // the well data queue untouched.
                return;
            }

            Dictionary<string, object> dic = data as Dictionary<string, object>;
            // Each scan result uses up one queued entry, so results must arrive in the order the
            // entries were queued.
            AbsorbanceWellData awd = DequeueWellData() as AbsorbanceWellData;

            // The system tick count is stored with the data and written again in the log line
            // below.
            awd.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);
            string format = "SCAN for Well={0} Row={1}/Col={2}  MeasNr={3} Cycle={4}   [SystemTicker={5}]";
            // An empty cycle info is logged as "no".
            string s = string.Format(format,
                                     awd.WellIdentifier,
                                     awd.Row,
                                     awd.Col,
                                     awd.MeasurementNumber,
                                     awd.CycleInfo.Length > 0 ? awd.CycleInfo : "no",
                                     Environment.TickCount);
            Logging.Info(s);

            // Add complete Data to well data object
            // comes from MeasurementServer::MakeScanWellData
            int[] iSignalMeasCounts = null;
            int[] iSignalRefCounts = null;
            int[] tickers = null;
            int signalLabel = -1;
            int signalExFilter = -1;
            bool isInvalidRead = false;

            object o;
            if (dic.TryGetValue("ABS.SCAN.HEADER.LABEL", out o))
            {
                // The label ID is 1-based: label 1 takes its name from ReadingAction[0].
                signalLabel = (int)o;
                awd.DataName = awd.ReadingAction[signalLabel - 1].Name;
                awd.LabelId = signalLabel;
                awd.DataDictionary.Add("SCAN.HEADER.LABEL", signalLabel);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.HEADER.LABEL");
            }

            if (dic.TryGetValue("ABS.SCAN.HEADER.EXFILTER", out o))
            {
                signalExFilter = (int)o;
                awd.DataDictionary.Add("SCAN.HEADER.EXFILTER", signalExFilter);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.HEADER.EXFILTER");
            }

            s = string.Format("Scan Label={0}  with ExFilter={1}", signalLabel, signalExFilter);
            Logging.Info(s);

            // Measurement and reference signal counts are both required; a missing key throws
            // MeasurementException.MissingMeasurementResult naming that key.
            if (dic.TryGetValue("ABS.SCAN.SIGNAL.MEAS.COUNTS", out o))
            {
                iSignalMeasCounts = o as int[];
                Logging.InfoDump("Scan Signal Measurement Counts : ",
                                                          iSignalMeasCounts,
                                                          0,
                                                          iSignalMeasCounts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", iSignalMeasCounts);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.MEAS.COUNTS");
            }


            if (dic.TryGetValue("ABS.SCAN.SIGNAL.REF.COUNTS", out o))
            {
                iSignalRefCounts = o as int[];
                Logging.InfoDump("Scan Signal Reference Counts : ",
                                                          iSignalRefCounts,
                                                          0,
                                                          iSignalRefCounts.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", iSignalRefCounts);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.REF.COUNTS");
            }

            // Same ticker rule as in HandlePrepareData: tickers[0] in seconds becomes
            // milliseconds, and without the key only the reading's ticker is set from the local
            // tick count.
            if (dic.TryGetValue("ABS.SCAN.SIGNAL.TICKER", out o))
            {
                tickers = o as int[];
                Logging.InfoDump("Scan Tickers: ",
                                                          tickers,
                                                          0,
                                                          tickers.Length,
                                                          DumpType.DUMP_HEX,
                                                          12);

                awd.DataDictionary.Add("SCAN.SIGNAL.TICKER", tickers);

                // Convert form sec to ms
                int label = awd.LabelId - 1;
                awd.RunState.RunTickers.SetTicker(awd.ReadingAction[label].ID,
                                                  awd.RunState.ActiveWellName,
                                                  new RunTicker((UInt64)tickers[0] * 1000));

                // Also set ticker for reading action
                awd.RunState.RunTickers.SetTicker(awd.ReadingAction.ID,
                                                  awd.RunState.ActiveWellName,
                                                  new RunTicker((UInt64)tickers[0] * 1000));
            }
            else
            {
                // unable get timing from scan results, than use own timer for now
                awd.RunState.RunTickers.SetTicker(awd.ReadingAction.ID,
                                                  awd.RunState.ActiveWellName,
                                                  RunTicker.TickCount);
            }

            // The calculated values F[corr], OD[max], corrected transmission, transmission values,
            // mean, standard deviation and OD are all required, each under its own key.
            if (dic.TryGetValue("ABS.SCAN.SIGNAL.CALC.FCORR", out o))
            {
                double dF = (double)o;
                Logging.Info("F[corr] = " + dF.ToString());
                awd.DataDictionary.Add("SCAN.SIGNAL.CALC.FCORR", dF);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.FCORR");
            }

            if (dic.TryGetValue("ABS.SCAN.SIGNAL.CALC.ODMAX", out o))
            {
                double dODmax = (double)o;
                Logging.Info("OD[max] = " + dODmax.ToString());
                awd.DataDictionary.Add("SCAN.SIGNAL.CALC.ODMAX", dODmax);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.ODMAX");
            }

            if (dic.TryGetValue("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION", out o))
            {
                double dTCorr = (double)o;
                Logging.Info("Transmission[corr]= " + dTCorr.ToString());
                awd.DataDictionary.Add("SCAN.SIGNAL.CALC.CORRTRANSMISSION", dTCorr);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION");
            }

            if (dic.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES", out o))
            {
                double[] dTrans = o as double[];
                Logging.InfoDump("Transmission Values : ",
                                                          dTrans,
                                                          0,
                                                          dTrans.Length,
                                                          DumpType.DUMP_SCIENTIFIC,
                                                          12);

                // The transmission values are stored under a key that differs from the one they
                // are read from, as are the OD values below.
                awd.DataDictionary.Add("SCAN.SIGNAL.VALUE.TRANSMISSION", dTrans);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES");
            }

            if (dic.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN", out o))
            {
                double dTransMean = (double)o;
                Logging.Info("Transmission Mean = " + dTransMean.ToString());
                // Log10 of the mean is only logged, not stored; a mean of 0 logs negative
                // infinity.
                Logging.Info("log(Transmission Mean) = " + Math.Log10(dTransMean).ToString());
                awd.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.MEAN", dTransMean);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN");
            }

            if (dic.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.STD", out o))
            {
                double dTransStd = (double)o;
                Logging.Info("Transmission Std  = " + dTransStd.ToString());
                awd.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.STD", dTransStd);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.TRANSMISSION.STD");
            }

            if (dic.TryGetValue("ABS.SCAN.SIGNAL.OD.VALUE", out o))
            {
                double dOD = (double)o;
                Logging.Info("OD Value = " + dOD.ToString());
                awd.DataDictionary.Add("SCAN.SIGNAL.VALUE.OD", dOD);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.OD.VALUE");
            }

            // For non-blank scripts a stored blank is looked up under the same key format, and its
            // OD and saving time are attached when one is found.
            if (ScriptBase.Type.ToUpper() != "CUVETTE.BLANK")
            {
            	// The key depends on the label object's GetHashCode, so a blank is found only when
            	// the label gives the same hash as the one that stored it.
            	int oreadingHashCode = awd.ReadingAction[signalLabel - 1].GetHashCode();
                // Without an instrument key in the result, no blank lookup is made.
                if (dic.TryGetValue("ABS.SCAN.HEADER.INSTRUMENT", out o))
                {
                    string sInstrument = (string)o;

                    // Example: filter 3, hash 1234 and instrument "X/1" give the key
                    // "CUVETTE.BLANK.ITEM[X/1|1234|3]".
                    string key = CreateGlobalBlankKey(signalExFilter.ToString(), oreadingHashCode, sInstrument);
                    AbsorbanceWellData awdCB = (AbsorbanceWellData)MeasurementServer.GetGlobalObject(key);
                    if (awdCB != null)
                    {
                        // The stored blank must hold "SCAN.SIGNAL.VALUE.OD" and
                        // "SCAN.BLANK.SAVINGTIME"; missing entries throw at these reads.
                        double dBlankODValue = (double)awdCB.DataDictionary["SCAN.SIGNAL.VALUE.OD"];
                        DateTime dateTime = (DateTime)awdCB.DataDictionary["SCAN.BLANK.SAVINGTIME"];

                        Logging.Info("Cuvette Blanking Measurement found for " + key);
                        string sInfo = string.Format("Blank OD Value = {0}  from {1}",
                                                                  dBlankODValue.ToString(),
                                                                  dateTime.ToString());
                        Logging.Info(sInfo);
                        awd.DataDictionary.Add("SCAN.BLANK.VALUE.OD", dBlankODValue);
                        awd.DataDictionary.Add("SCAN.BLANK.TIME", dateTime);
                    }
                    else
                    {
                        Logging.Info("No Cuvette Blanking Measurement found for " + key);
                    }
                }
            }

            // The validation summary is optional; without it the read is never marked invalid.
            if (dic.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION", out o))
            {
                string sValidationSummary = (string)o;
                Logging.Info("Scan Validation Summary Result = " + sValidationSummary);
                awd.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sValidationSummary);

                string[] sValidDetails = null;
                if (dic.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", out o))
                {
                    sValidDetails = o as string[];
                    awd.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", sValidDetails);
                }

                // A non-"VALID" summary marks the read invalid only if some detail names a signal
                // over, lamp over or lamp drop out case; other non-valid details are stored and
                // sent without further action.
                if (sValidationSummary.CompareTo("VALID") != 0 && sValidDetails != null)
                {
                    for (int nItem = 0; nItem < sValidDetails.Length; nItem++)
                    {
                        if (sValidDetails[nItem].CompareTo("VALID") != 0)
                        {
                            // check for gross distortions that should be handled as trigger for scrap
                            if ((sValidDetails[nItem].Contains("SIGNAL OVER")) ||
                                (sValidDetails[nItem].Contains("LAMP OVER")) ||
                                (sValidDetails[nItem].Contains("LAMP DROP OUT")))
                            {
                                // invalid reading
                                isInvalidRead = true;
                                // One matching detail is enough, so the loop stops at the first
                                // one.
                                break;
                            }
                        }
                    }
                }
            }

            // Blank scripts store their own result when the summary is "VALID" and remove the key
            // otherwise; both need the instrument key in the result.
            if (ScriptBase.Type.ToUpper() == "CUVETTE.BLANK" &&
                dic.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION", out o))
            {
                string sValidationSummary = (string)o;
                int nHashCode = awd.ReadingAction[signalLabel - 1].GetHashCode();
                if (dic.TryGetValue("ABS.SCAN.HEADER.INSTRUMENT", out o))
                {
                    string sInstrument = (string)o;

                    string key = CreateGlobalBlankKey(signalExFilter.ToString(), nHashCode, sInstrument);
                    if (sValidationSummary.CompareTo("VALID") == 0)
                    {
                        // The saving time is added before the well data is stored, so later
                        // lookups can read it.
                        awd.DataDictionary.Add("SCAN.BLANK.SAVINGTIME", DateTime.Now);

                        Logging.Info("Save Cuvette Blanking Measurement for " + key + " as " + sValidationSummary);
                        MeasurementServer.SetGlobalObject(key, awd);
                    }
                    else
                    {
                        Logging.Info("Remove Cuvette Blanking Measurement for " +
                                                                  key +
                                                                  " because " +
                                                                  sValidationSummary);
                        MeasurementServer.RemoveGlobalObject(key);
                        // This count is read by RunActionOverGridPosition after the scan to decide
                        // whether the multi-wavelength blanks are stored.
                        m_iInvalidScans++;
                    }
                }
            }

            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug("MCS Posting Scan Well Data for: " + awd.WellIdentifier + System.Environment.NewLine);
            }

            // Send Data
            McsManager.GetMcs().SendMessage(awd);

            if (isInvalidRead)
            {
                string sNoValidationExceptions = MeasurementServer.GlobalExceptionMode;

                // The global exception mode is split at "|" with empty parts dropped; example:
                // "A||NoValidationExceptions" gives "A" and "NoValidationExceptions".
                List<string> exceptions =
                    new List<string>(sNoValidationExceptions.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

                // The option is matched case-insensitively; when it is present an invalid read
                // raises no exception, otherwise the well data XML goes into the exception.
                if (!exceptions.Exists(option => string.Compare(option, "NoValidationExceptions",
                                                                true) == 0))
                {
                    // Report the complete well data xml, in order
                    // to make the problem transparent.
                    throw MeasurementException.InvalidScanData(awd.GetXml());
                }
            }
        }

        /// <summary>
        /// Builds the global key for a stored blank from instrument, hash code and excitation
        /// filter, in that order inside the brackets; both the store and the lookup paths use it.
        /// </summary>
        public static string CreateGlobalBlankKey(string exFilter, int hashCode, string sInstrument)
        {
            return string.Format("CUVETTE.BLANK.ITEM[{0}|{1}|{2}]", sInstrument, hashCode, exFilter);
        }
        #region IKineticable Members

        /// <summary>
        /// Left empty; the kinetic prepare methods do the preparing.
        /// </summary>
        public override void PrepareKineticCycleStartPosition(IRunState oState)
        {
            // Nothing to do here
            // PrepareKineticCycle does the whole job
            // PrepareKineticCycleStartPosition is called in every kinetic cycle inside the RunActionOverGridPosition method
        }

        /// <summary>
        /// Clearing the active reading and the stored states makes the next cycle prepare every
        /// reading again before its first scan.
        /// </summary>
        public override void TerminateKineticCycle(int iCycle, IRunState oState, IActionList actionList)
        {
            ClearActiveReadingAction();
            m_RatioMeasurementStates.Clear();

            base.TerminateKineticCycle(iCycle, oState, actionList);
        }

        #endregion

        #region IMultilabelKineticable Members

        /// <summary>
        /// Cycle 0 runs the full measurement prepare and a "REF" prepare of the reference reading;
        /// later cycles reset the mode and global settings, make the reference active and prepare
        /// it again. Negative cycle numbers do nothing.
        /// </summary>
        public override void PrepareMultilabelKineticCycle(int iCycle, IRunState oState)
        {
            // This action doesn't run any scan until everything is prepared
            // So we always need to prepare measurement and reference on first cycle
            // Also we need to prepare the reference reading because
            // we use multiple reads ratio reading in kinetic cycles
            if (iCycle == 0)
            {
                PrepareMeasurement(oState);
                // The reference must be prepared before any reading scans, since readings in multi
                // mode only add a "NOREF" prepare.
                RunPrepare(oState, ReferenceReadingAction);
            }
            else if (iCycle > 0)
            {
                // The active reading action is cleared only in cycle 0.
                // This time we need to do it to force a re-prepare
                ClearActiveReadingAction();
                // and prepare the Reference for reference measurements
                PrepareMeasurementMode(oState);
                // Setting the reference active keeps single mode from preparing again on its first
                // reading of this cycle.
                ActiveReadingAction = ReferenceReadingAction;
                RunPrepare(oState, ReferenceReadingAction);
            }
        }

        /// <summary>
        /// Clears the active reading and stored states, then runs the terminate step, so each
        /// multilabel kinetic cycle ends with no stored preparation.
        /// </summary>
        public override void TerminateMultilabelKineticCycle(int iCycle, IRunState oState)
        {
            // First thing to do here is clean the active reading to avoid
            // very first measurement to go without prepare
            ClearActiveReadingAction();
            m_RatioMeasurementStates.Clear();

            // This action doesn't run any scan until everything is prepared
            // So we need to run terminate on the last cycle
            RunTerminate(oState);
        }

        #endregion

        #region private methods
        /// <summary>
        /// HandleScanData(null) returns at its null check, so this call changes no state and sends
        /// nothing.
        /// </summary>
        private void InitiateJITPrecompiling()
        {
            // Run once this method to obtain JIT precompiling of the generic methods.
            HandleScanData(null);
        }
        #endregion

        #endregion
    }
}
