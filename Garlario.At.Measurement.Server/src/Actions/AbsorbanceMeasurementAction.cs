/*
 * Runs an absorbance measurement: it turns parsed script items into ratio reading actions,
 * configures the reader from the first of them (the reference), prepares the instrument and then
 * moves the plate and scans well by well. Parse must run first, because it sets the measurement
 * count that IsMultiMeasurement checks; that count decides whether each reading is re-prepared and
 * whether its measurement state is cached. RunPrepare and the grid loop queue well-data entries.
 * When the instrument later returns prepare or scan dictionaries, HandlePrepareData and
 * HandleScanData take those entries back in queue order, fill them and send them to the MCS.
 * Ending a kinetic cycle clears the active reading and the cached per-reading states, so the next
 * cycle prepares from scratch.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    using Garlario.At.Common;
    using Garlario.At.Common.Results;
    using Garlario.At.DocumentManagement;
    using Garlario.At.DocumentManagement.Reader;
    using Garlario.At.Instrument.Common;
    using Garlario.At.Instrument.Common.Reader;
    using Garlario.At.Measurement.Common;
    using Garlario.At.Measurement.Grid;
    using Garlario.At.Measurement.Server.Actions.Data;

    /// <summary>
    /// Built on MeasurementCommon with the type name ABSORBANCE. The inherited members used here
    /// include m_Actions, m_queueWellData, m_MeasurementState and the reference and active reading
    /// actions.
    /// </summary>
    public class AbsorbanceMeasurementAction : MeasurementCommon, IAbsorbanceMeasurementAction
    {
        private readonly List<Action> m_MeasurementActions = new List<Action>();
        /// <summary>
        /// Holds the instrument state bytes received after each reading's reference prepare, keyed
        /// by the reading action object. It is filled only in multi-measurement runs and restored
        /// when that reading becomes active again. Kinetic cycle termination empties it.
        /// </summary>
        private readonly Dictionary<object, byte[]> m_RatioMeasurementStates = new Dictionary<object, byte[]>();
        /// <summary>
        /// Together with the three fields below, holds values copied from the first label of the
        /// reference reading in ParseItem. PrepareGlobalSettings writes them to the reader before
        /// any reading-specific setup.
        /// </summary>
        private ReadingFilter m_RefExcitationFilter;
        private int m_iRefReadDelay;
        private int m_iRefNumberOfReads;
        /// <summary>
        /// Used twice in PrepareGlobalSettings: as the flash reading speed and as the SPEED read
        /// setting.
        /// </summary>
        private int m_iRefTimeBetweenReads;
        /// <summary>
        /// Starts at -1, meaning Parse has not counted the ratio readings yet. IsMultiMeasurement
        /// throws while it is negative.
        /// </summary>
        private int m_iNumberOfMeasurements = -1;
        /// <summary>
        /// Set when the script has a kinetic item. It makes PrepareMeasurementMode clear the active
        /// reading, and it lets RunPrepare send a NOREF prepare when the reader supports that.
        /// RunAfterPrepareMeasurement resets it, so later prepares take the full REF path.
        /// </summary>
        private bool m_bDelayedPrepareRef;
        /// <summary>
        /// Holds the last validation error reported by a scan-data handler; SendAbsorbanceScanData
        /// puts it into the exception it throws.
        /// </summary>
        private string m_sValidationError;
        /// <summary>
        /// When this queue is not empty, HandlePrepareData takes its well data from here instead of
        /// from the inherited well-data queue.
        /// </summary>
        private Queue<MeasurementWellData> m_oPrepareWellDataBuffer = new Queue<MeasurementWellData>();

        public AbsorbanceMeasurementAction()
            : base("ABSORBANCE")
        {
        }

        /// <summary>
        /// Hides the base property with the absorbance script type; the as cast yields null if the
        /// base script is of another type.
        /// </summary>
        private new MeasurementAbsorbance ScriptBase
        {
            get
            {
                return base.ScriptBase as MeasurementAbsorbance;
            }
        }

        /// <summary>
        /// True only when Parse counted more than one ratio reading: 2 readings give true, 1 or 0
        /// give false. Reading it before Parse has run throws, because the count is still -1.
        /// </summary>
        private bool IsMultiMeasurement
        {
            get
            {
                if (m_iNumberOfMeasurements < 0)
                {
                    throw MeasurementException.ValueOutOfRange(m_iNumberOfMeasurements);
                }

                return m_iNumberOfMeasurements > 1;
            }
        }

        #region Overrides of ActionList

        /// <summary>
        /// The base parse runs first, then the child script actions are parsed into m_Actions. The
        /// recursive count of ratio readings must be taken after the children exist; counting
        /// earlier would give 0 and turn multi-measurement off.
        /// </summary>
        public ValidationMessages Parse(IParseState oState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementAbsorbance oScriptBase)
        {
            ValidationMessages messages = base.Parse(oState, oParsingParent, oParent, oScriptBase, classFactory);
            messages.AddRange(oState.ScriptParser.ParseActions(oState, this, this, classFactory, oScriptBase.Actions, m_Actions));
            m_iNumberOfMeasurements = m_Actions.CountType(typeof(RatioReadingActionBase), ActionListCountType.Recursive);
            return messages;
        }

        /// <summary>
        /// Only items whose exact type is MeasurementReading become absorbance ratio readings.
        /// Derived types and every other item go to the base parser, with kinetic items also
        /// setting the delayed-prepare flag.
        /// </summary>
        public override ValidationMessages ParseItem(IParseState parseState, IAction parsingParent, IAction parent, object oAction, IFactory classFactory, IActionList actions)
        {
            ValidationMessages messages = new ValidationMessages();

            if (oAction.GetType() == typeof(MeasurementReading))
            {
                MeasurementReading oReading = oAction as MeasurementReading;
                AbsorbanceRatioReadingAction ratioReadingAction = new AbsorbanceRatioReadingAction();
                // Only the first reading parsed becomes the reference, because once it is set
                // HasReferenceReadingAction stays true for the later ones.
                if (!HasReferenceReadingAction)
                {
                    ReferenceReadingAction = ratioReadingAction;
                }
                messages.AddRange(ratioReadingAction.Parse(parseState, this, parent, classFactory, oReading, null, null, null));

                // The reference settings come from label 0 of the reference reading. That label
                // must be an AbsorbanceRatioLabel; otherwise the as cast gives null and reading
                // ExFilter throws.
                if (ReferenceReadingAction == ratioReadingAction)
                {
                    AbsorbanceRatioLabel label = ratioReadingAction[0] as AbsorbanceRatioLabel;
                    m_RefExcitationFilter = label.ExFilter;
                    m_iRefReadDelay = label.Timing.ReadDelay;
                    m_iRefNumberOfReads = label.Settings.Number;
                    m_iRefTimeBetweenReads = label.Settings.Rate;
                }

                // The reading is added after it has been parsed, so the action list keeps the
                // script order.
                actions.Add(ratioReadingAction);
            }
            else if (oAction.GetType() == typeof(MeasurementKinetic))
            {
                m_bDelayedPrepareRef = true;
                messages.AddRange(base.ParseItem(parseState, parsingParent, parent, oAction, classFactory, actions));
            }
            else
            {
                messages.AddRange(base.ParseItem(parseState, parsingParent, parent, oAction, classFactory, actions));
            }

            return messages;
        }

        /// <summary>
        /// Puts the reader in ABS mode, writes the reference settings and prepares the reference
        /// reading with the multi-measurement flag. Because the flag is read through
        /// IsMultiMeasurement, this throws if Parse has not run.
        /// </summary>
        public override void PrepareMeasurementMode(IRunState oState)
        {
            InitiateJITPrecompiling();
            IMeasurement measurement = oState.Reader.Measurement;

            measurement.SetMeasurementMode("ABS", "");

            PrepareGlobalSettings(oState);

            if (HasReferenceReadingAction)
            {
                ReferenceReadingAction.IsMultiMeasurement = IsMultiMeasurement;
                PrepareReadingAction(oState, ReferenceReadingAction);
            }

            // With a kinetic item present, the reference reading must not remain active, so the
            // first reading used inside the kinetic flow is prepared again.
            if (m_bDelayedPrepareRef)
            {
                ClearActiveReadingAction();
            }
        }

        /// <summary>
        /// Writes the reference reading's excitation filter, read delay, number of reads and read
        /// speed to the reader after resetting its scan settings. Flash and position are optional
        /// and are skipped when null; excitation, timing and reading are used without a null check.
        /// </summary>
        public override void PrepareGlobalSettings(IRunState oState)
        {
            IMeasurement measurement = oState.Reader.Measurement;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;
            IGain gain = oState.Reader.Gain;
            IExcitation excitation = oState.Reader.Excitation;
            IEmission emission = oState.Reader.Emission;
            IFlash flash = oState.Reader.Flash;
            IPosition position = oState.Reader.Position;

            measurement.ResetScanSettings();
            
            // After the reader is reset to reference settings no reading counts as active, so the
            // next reading checked by PrepareAction or RunActionOverGridPosition is prepared again
            // on top of these settings.
            ClearActiveReadingAction();

            if (flash != null)
            {
                flash.ReadingSpeed = m_iRefTimeBetweenReads;
                flash.SetFlash("ENERGY", "AUTO");
            }
            
            // The excitation range is built from the single reference wavelength. Bandwidth and
            // attenuation are converted to int for the prepare call.
            excitation.SetPrepareExcitation(new NumRange(m_RefExcitationFilter.Wavelength), Convert.ToInt32(m_RefExcitationFilter.Bandwidth), Convert.ToInt32(m_RefExcitationFilter.Attenuation), m_RefExcitationFilter.Usage);

            timing.SetPrepareTime("READDELAY", m_iRefReadDelay);

            reading.SetPrepareRead("NUMBER", m_iRefNumberOfReads);
            reading.SetPrepareRead("SPEED", m_iRefTimeBetweenReads);

            if (position != null)
            {
                // A Z height is set only when the reader reports a Z range for ABS. The value
                // comes from the reading action's shared DetermineZHeight helper.
                NumRange deckZRange = position.GetPositionRange("ABS", "Z");
                if (deckZRange != null)
                {
                    int iZHeight = AbsorbanceRatioReadingAction.DetermineZHeight(oState, deckZRange);

                    position.SetPreparePosition("Z", iZHeight);
                }
            }
        }

        /// <summary>
        /// Has two paths. With delayed preparation on a reader that supports it, only a NOREF
        /// prepare is sent: nothing is queued, timed or cached. Otherwise well data is queued for
        /// the prepare results, the base prepare runs, then the REF prepare is timed and the
        /// resulting state is stored.
        /// </summary>
        public override void RunPrepare(IRunState oState, RatioReadingActionBase reading)
        {
            IMeasurement measurement = oState.Reader.Measurement;
            if (m_bDelayedPrepareRef && measurement.SupportsDelayedPrepareRef)
            {
                measurement.Prepare("NOREF", this);
                return;
            }

            // Queues one entry named ABS.PREPARE.REF, with well identifier PREPARE POSITION, for
            // every wavelength of every label. For example, labels with 1 and 3 wavelengths queue
            // 4 entries. HandlePrepareData consumes these entries, and
            // CleanUpQueueAfterPrepareDataHandling drops any left at the front of the queue.
            foreach(RatioReadingLabelBase label in reading)
            {
                for(int i = 0; i < label.NumberOfWavelengths; i++)
                {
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

            base.RunPrepare(oState, reading);

            // Tick counts are multiplied by 1000 for the RunTicker. A start of 5000 and an end of
            // 5120 give a start of 5,000,000 and a duration of 120,000, stored under the reading's
            // hash code as PREPARE.REF.
            long lTickCount = TimeoutTicker.TickCount;
            measurement.Prepare("REF", this);
            long lTickCountAfter = TimeoutTicker.TickCount;
            oState.RunTickers.SetTicker(reading.GetHashCode(), "PREPARE.REF", new RunTicker((ulong)lTickCount * 1000, (lTickCountAfter - lTickCount) * 1000));

            // In multi-measurement runs the state received after the REF prepare is stored per
            // reading, replacing any earlier entry. PrepareWellKinetic and
            // RunActionOverGridPosition can then restore it with a NOREF prepare instead of
            // repeating the REF prepare.
            if (IsMultiMeasurement)
            {
                m_MeasurementState = measurement.ReceiveState();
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
                // In single-measurement runs no state is received from the reader;
                // m_MeasurementState gets a fixed five-byte array.
                m_MeasurementState = new[] { (byte)'D', (byte)'U', (byte)'M', (byte)'M', (byte)'Y' };
            }
        }

        /// <summary>
        /// Absorbance ratio readings never reach the base method. They are prepared here only in
        /// multi-measurement runs when not already active: global settings are reset, the reading
        /// is prepared, and a NOREF prepare follows when that succeeds. In single-measurement runs
        /// they are left as prepared by PrepareMeasurementMode.
        /// </summary>
        protected override void PrepareAction(object oAction, IRunState oState, IActionList actionList)
        {
            if (oAction.GetType() == typeof(AbsorbanceRatioReadingAction))
            {
                AbsorbanceRatioReadingAction ratioReadingAction = oAction as AbsorbanceRatioReadingAction;
                if(IsMultiMeasurement == true && !IsActiveReadingAction(ratioReadingAction))
                {
                    PrepareGlobalSettings(oState);
                    ratioReadingAction.IsMultiMeasurement = IsMultiMeasurement;

                    if (PrepareReadingAction(oState, ratioReadingAction))
                    {
                        IMeasurement measurement = oState.Reader.Measurement;
                        measurement.Prepare("NOREF", this);
                        return;
                    }
                }
            }
            else
            {
                base.PrepareAction(oAction, oState, actionList);
            }
        }

        /// <summary>
        /// Resets the delayed flag once preparation is over, so later RunPrepare calls, such as on
        /// later kinetic cycles, take the full REF path.
        /// </summary>
        protected override void RunAfterPrepareMeasurement(IRunState oState, IActionList actionList)
        {
            m_bDelayedPrepareRef = false;
            ResetLogLevel(oState.Reader);
        }
        #endregion

        /// <summary>
        /// Well data for this measurement is always AbsorbanceWellData; this overload uses the
        /// inherited MCSGuid.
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
        /// On-the-fly scanning needs all of these: the list is exactly one absorbance ratio
        /// reading, no well is excluded, the reading is not a scan, and it takes a single read per
        /// well. Only then does the inherited IsOnTheFlyScanAllowed decide.
        /// </summary>
        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            if (actionList.Count == 1 && actionList[0].GetType() == typeof(AbsorbanceRatioReadingAction))
            {
                if (oState.ExcludedWells.Count > 0)
                {
                    return false;
                }

                AbsorbanceRatioReadingAction ratioReadingAction = actionList[0] as AbsorbanceRatioReadingAction;
                if (ratioReadingAction.IsScan)
                {
                    return false;
                }

                if (ratioReadingAction.IsMultipleReadsPerWell(oState))
                {
                    return false;
                }

                return IsOnTheFlyScanAllowed;
            }

            return false;
        }

        /// <summary>
        /// Returns false when injection is involved. That is the case for a single well-kinetic
        /// cycle whose script has an Injection directly or inside a Condition (one level deep
        /// only), or for a list of two or more actions that includes an InjectionAction. Every
        /// other list, including an empty one, gives true. All checks compare exact types, so
        /// derived types are not matched.
        /// </summary>
        private bool IsMultiSelectionIteratorAllowed(IActionList actionList)
        {
            if (actionList.Count == 1)
            {
                if (actionList[0].GetType() == typeof(WellKineticCycleAction))
                {
                    WellKineticCycleAction oWellKineticCycleAction = (WellKineticCycleAction)actionList[0];
                    if (oWellKineticCycleAction.ScriptBase.GetType() == typeof(MeasurementWellKinetic))
                    {
                        MeasurementWellKinetic oMeasurementWellKinetic = (MeasurementWellKinetic)oWellKineticCycleAction.ScriptBase;
                        foreach (object oChildScript in oMeasurementWellKinetic.Actions)
                        {
                            if (oChildScript.GetType() == typeof(Injection))
                            {
                                return false;
                            }
                            else if (oChildScript.GetType() == typeof(Condition))
                            {
                                Condition oCondition = (Condition)oChildScript;
                                foreach (object oChildChildScript in oCondition.Actions)
                                {
                                    if (oChildChildScript.GetType() == typeof(Injection))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (actionList.Count >= 2)
            {
                foreach (object oAction in actionList)
                {
                    if (oAction.GetType() == typeof(InjectionAction))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// When IsMultiSelectionIteratorAllowed returns false, this method walks the range itself.
        /// It uses a vertical snake path from the top left and steps in AUTO_SCAN or SINGLE mode,
        /// depending on whether on-the-fly scanning is allowed. Otherwise the base implementation
        /// handles the range.
        /// </summary>
        public override void RunMeasurementOverRange(IRunState oState, IActionList actionList)
        {
            if (IsMultiSelectionIteratorAllowed(actionList) == false)
            {
                if (RunBeforeRangeMeasurement(oState, actionList))
                {
                    IIterator oIterator = null;
                    GridPathItem gridPathItem = null;

                    // Computed once for the whole range; it sets both the iterator stepping and
                    // how each move is made.
                    bool isAutoScanAllowed = IsOnTheFlyScanOverRangeAllowed(oState, actionList);

                    MultiSelectionGridIterator multiSelectionGridIterator = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
                    gridPathItem = multiSelectionGridIterator.First(IterationStart.TOP_LEFT,
                                                                    IterationDirection.VERTICAL,
                                                                    isAutoScanAllowed ? IterationStepping.AUTO_SCAN : IterationStepping.SINGLE,
                                                                    IterationOptimization.SNAKE,
                                                                    GetMultiRange(oState, oState.ActiveSampleCaseRange));
                    oIterator = multiSelectionGridIterator;
                    // With this flag false, HandleScanData does not mark scan data as
                    // multichannel. It also gathers no extra wells for channel-only data, and uses
                    // one well per packet when data has both packets and channels.
                    m_bMultiChannel = false;

                    // Starting from Int32.MinValue means no real coordinate matches, so the first
                    // well that is not excluded always triggers a move.
                    int iColumnPos = Int32.MinValue;
                    while (gridPathItem != null)
                    {
                        // Excluded wells are skipped before the push, so they never appear on the
                        // GridPathItems stack.
                        if (IsWellPositionExcluded(oState, gridPathItem))
                        {
                            gridPathItem = oIterator.Next();
                            continue;
                        }

                        // The item stays on the stack while its actions run and is popped
                        // afterwards, so the stack depth is the same before and after each
                        // iteration.
                        oState.GridPathItems.Push(gridPathItem);

                        string strMessage;
                        if (oIterator.Direction == IterationDirection.VERTICAL)
                        {
                            if (gridPathItem.From.CoordinateY != iColumnPos) // do not move in Y direction when moving inside the same row
                            {
                                strMessage = string.Format("Move to position well={0} : x={1} y={2}", oState.ActiveWellName, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY);
                                Logging.Debug(strMessage);
                                // With on-the-fly scanning only the Y position is set; otherwise
                                // both X and Y are set.
                                if (isAutoScanAllowed)
                                {
                                    MoveToYPosition(oState, gridPathItem.From.CoordinateY);
                                }
                                else
                                {
                                    MoveToXYPosition(oState, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY);
                                }
                                iColumnPos = gridPathItem.From.CoordinateY;
                            }
                        }
                        else
                        {
                            // For any other direction every item gets an X/Y move, and the
                            // remembered position is the X coordinate.
                            if (Logging.Log.IsDebugEnabled)
                            {
                                strMessage = string.Format("Move to position well={0} : x={1} y={2}", oState.ActiveWellName, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY);
                                Logging.Debug(strMessage);
                            }
                            MoveToXYPosition(oState, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY);
                            iColumnPos = gridPathItem.From.CoordinateX;
                        }

                        if (Logging.Log.IsDebugEnabled)
                        {
                            strMessage = string.Format("Run actions over position well={0} : x={1} y={2}", oState.ActiveWellName, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY);
                            Logging.Debug(strMessage);
                        }
                        RunActionListOverGridPosition(oState, gridPathItem, actionList);

                        oState.GridPathItems.Pop();
                        gridPathItem = oIterator.Next();
                    }

                    // Slow measurement mode is switched off once, after the whole range has been
                    // walked.
                    if (IsSlowMeasurementModeActive)
                    {
                        // deactivate again
                        SetSlowMeasurementMode(oState, false);
                    }

                    RunAfterRangeMeasurement(oState, actionList);
                }
            }
            else
            {
                base.RunMeasurementOverRange(oState, actionList);
            }
        }

        /// <summary>
        /// Finds the first ratio reading in the sublists and prepares it only if it is not already
        /// active. When a state was cached for it, that state is restored before the NOREF prepare;
        /// otherwise the NOREF prepare runs on the freshly prepared reading.
        /// </summary>
        public override void PrepareWellKinetic(IRunState oState, IActionList actionList)
        {
            Logging.Info(" START " + MeasurementType + " WellKinetic Measurement");

            object oAction = actionList.SearchType(typeof(RatioReadingActionBase), ActionListSearchType.SubList);
            RatioReadingActionBase ratioReadingAction = oAction as RatioReadingActionBase;
            if (ratioReadingAction != ActiveReadingAction)
            {
                if (PrepareReadingAction(oState, ratioReadingAction))
                {
                    IMeasurement measurement = oState.Reader.Measurement;

                    if (m_RatioMeasurementStates.ContainsKey(ratioReadingAction))
                    {
                        m_MeasurementState = m_RatioMeasurementStates[ratioReadingAction];
                        measurement.RestoreState(m_MeasurementState);
                    }
                    
                    measurement.Prepare("NOREF", this);
                }
            }
        }

        /// <summary>
        /// Prepares the absorbance reading if needed and then always scans it at the item. Other
        /// action types go to the base method.
        /// </summary>
        public override void RunActionOverGridPosition(IRunState oState, object oAction, GridPathItem item, IActionList actionList)
        {
            if (oAction.GetType() == typeof(AbsorbanceRatioReadingAction))
            {
                AbsorbanceRatioReadingAction ratioReadingAction = oAction as AbsorbanceRatioReadingAction;
                IMovementReader movement = oState.Reader.Movement;

                if (IsMultiMeasurement == true)
                {
                    // In multi-measurement runs, switching to a reading that is not active resets
                    // the global settings and prepares that reading. Its first use runs the full
                    // RunPrepare, which caches its state; later uses restore the cache with a
                    // NOREF prepare. The item's X/Y is then set again before scanning.
                    if (!IsActiveReadingAction(ratioReadingAction))
                    {
                        if (IsMultiMeasurement == true)
                        {
                            PrepareGlobalSettings(oState);
                        }

                        ratioReadingAction.IsMultiMeasurement = IsMultiMeasurement;

                        if (PrepareReadingAction(oState, ratioReadingAction))
                        {
                            IMeasurement measurement = oState.Reader.Measurement;
                            if (m_RatioMeasurementStates.ContainsKey(ratioReadingAction))
                            {
                                m_MeasurementState = m_RatioMeasurementStates[ratioReadingAction];
                                measurement.RestoreState(m_MeasurementState);
                                measurement.Prepare("NOREF", this);
                            }
                            else
                            {
                                RunPrepare(oState, ratioReadingAction);
                            }
                            movement.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                        }
                    }
                }
                else
                {
                    // In single-measurement runs the first call makes this reading active and runs
                    // RunPrepare, saving the plate X/Y before and restoring it after. Later calls
                    // move only when the plate is out and the reader does not move on its own.
                    if (!HasActiveReadingAction)
                    {
                        ActiveReadingAction = ratioReadingAction;
                        int originalX = movement.GetAbsolute("MTP", "X");
                        int originalY = movement.GetAbsolute("MTP", "Y");
                        RunPrepare(oState, ratioReadingAction);
                        movement.MoveToAbsolute("MTP", "X", originalX, "Y", originalY);
                    }
                    else if (movement.IsPlateOut() && !movement.SupportsAutoMove)
                    {
                        movement.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                    }
                }

                // Reached for every absorbance reading, even when PrepareReadingAction returned
                // false above.
                RunScan(oState, ratioReadingAction, item);
            }
            else
            {
                base.RunActionOverGridPosition(oState, oAction, item, actionList);
            }
        }

        protected override bool RunBeforeMeasurement(IRunState oState)
        {
            Logging.Info("CHECKS before Absorbance Measurement");
            IChecking checkingReader = oState.Reader.Checking;
            checkingReader.DefaultChecksBeforeMeasurement("ABS", "");
            return true;
        }

        protected override void RunAfterMeasurement(IRunState oState)
        {
            // In a stacker kinetic run the after-measurement checks run only on the last cycle.
            if (oState.KineticState.RunKineticAsStackerKinetic && !oState.KineticState.IsLastCycle)
            {
                return;
            }

            Logging.Info("CHECKS after Absorbance Measurement");
            // On readers that move on their own, checks run only after the last label; on other
            // readers they run after every measurement.
            bool runChecks = oState.Reader.Movement.SupportsAutoMove ? oState.IsLastLabel : true;

            if (runChecks)
            {
                IChecking checkingReader = oState.Reader.Checking;
                checkingReader.DefaultChecksAfterMeasurement("ABS", "");
            }
        }

        /// <summary>
        /// Fills one well-data entry from a prepare result and sends it to the MCS. The entry comes
        /// from the prepare buffer first, otherwise from the main queue. Label, excitation filter
        /// and the measurement gain, dark and bright counts are required, and a missing one throws.
        /// The three reference count arrays are optional. A PREPARE.VALIDATION of VALID is always
        /// added.
        /// </summary>
        public override void HandlePrepareData(object data)
        {
            Dictionary<string, object> dataArray = data as Dictionary<string, object>;
            AbsorbanceWellData oWellData = null;

            if (m_oPrepareWellDataBuffer.Count > 0)
            {
                oWellData = m_oPrepareWellDataBuffer.Dequeue() as AbsorbanceWellData;
            }
            else
            {
                oWellData = DequeueWellData() as AbsorbanceWellData;
            }

            object oValue;

            // The presence of the MULTICHANNEL key decides the shape of the measurement count
            // arrays read below: int[][] per channel when present, int[] otherwise. The reference
            // count arrays are always read as int[].
            bool bMultiChannel = dataArray.TryGetValue("ABS.PREPARE.HEADER.MULTICHANNEL", out oValue);
            if (bMultiChannel)
            {
                int nNrOfChannels = (int)oValue;
            }

            int iLabelId = -1;
            if (dataArray.TryGetValue("ABS.PREPARE.HEADER.LABEL", out oValue))
            {
                iLabelId = (int)oValue;
                // The label is stored both in the dictionary and in LabelId; the ticker step below
                // uses LabelId as a 1-based label index.
                oWellData.DataDictionary.Add("PREPARE.HEADER.LABEL", iLabelId);
                oWellData.LabelId = iLabelId;
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.HEADER.LABEL");
            }

            if (dataArray.TryGetValue("ABS.PREPARE.HEADER.EXFILTER", out oValue))
            {
                int iExcitationFilter = (int)oValue;
                string strMessage = string.Format("Prepare for Label={0}   Filter={1}", iLabelId, iExcitationFilter);
                Logging.Info(strMessage);
                oWellData.DataDictionary.Add("PREPARE.HEADER.EXFILTER", iExcitationFilter);
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.HEADER.EXFILTER");
            }

            if (dataArray.TryGetValue("ABS.PREPARE.MEASGAIN.COUNTS", out oValue))
            {
                if (bMultiChannel)
                {
                    int[][] aOfMeasGainValue = (int[][])oValue;
                    // Each channel's counts are logged separately with a 1-based channel number;
                    // the whole jagged array is stored under one key.
                    for (int iChannel = 0; iChannel < aOfMeasGainValue.Length; iChannel++)
                    {
                        string strMessage = string.Format("Prepare MeasGain Counts for channel={0} : ", iChannel + 1);
                        Logging.InfoDump(strMessage, aOfMeasGainValue[iChannel], 0, aOfMeasGainValue[iChannel].Length, DumpType.INTEGER, 12);
                    }

                    oWellData.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", aOfMeasGainValue);
                }
                else
                {
                    int[] aOfMeasGainValue = (int[])oValue;
                    Logging.InfoDump("Prepare MeasGain Counts : ", aOfMeasGainValue, 0, aOfMeasGainValue.Length, DumpType.INTEGER, 12);
                    oWellData.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", aOfMeasGainValue);
                }
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.MEASGAIN.COUNTS");
            }

            if (dataArray.TryGetValue("ABS.PREPARE.MEASDARK.COUNTS", out oValue))
            {
                if (bMultiChannel)
                {
                    int[][] aOfMeasDarkValue = (int[][])oValue;
                    for (int iChannel = 0; iChannel < aOfMeasDarkValue.Length; iChannel++)
                    {
                        string strMessage = string.Format("Prepare MeasDark Counts for channel={0} : ", iChannel + 1);
                        Logging.InfoDump(strMessage, aOfMeasDarkValue[iChannel], 0, aOfMeasDarkValue[iChannel].Length, DumpType.INTEGER, 12);
                    }

                    oWellData.DataDictionary.Add("PREPARE.MEASDARK.COUNTS", aOfMeasDarkValue);
                }
                else
                {
                    int[] aOfMeasDarkValue = (int[])oValue;
                    Logging.InfoDump("Prepare MeasDark Counts : ", aOfMeasDarkValue, 0, aOfMeasDarkValue.Length, DumpType.INTEGER, 12);
                    oWellData.DataDictionary.Add("PREPARE.MEASDARK.COUNTS", aOfMeasDarkValue);
                }
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.MEASDARK.COUNTS");
            }

            if (dataArray.TryGetValue("ABS.PREPARE.MEASBRIGHT.COUNTS", out oValue))
            {
                if (bMultiChannel)
                {
                    int[][] aOfMeasBrightValue = (int[][])oValue;
                    for (int iChannel = 0; iChannel < aOfMeasBrightValue.Length; iChannel++)
                    {
                        string strMessage = string.Format("Prepare MeasBright Counts for channel={0} : ", iChannel + 1);
                        Logging.InfoDump(strMessage, aOfMeasBrightValue[iChannel], 0, aOfMeasBrightValue[iChannel].Length, DumpType.INTEGER, 12);
                    }

                    oWellData.DataDictionary.Add("PREPARE.MEASBRIGHT.COUNTS", aOfMeasBrightValue);
                }
                else
                {
                    int[] aOfMeasBrightValue = (int[])oValue;
                    Logging.InfoDump("Prepare MeasBright Counts : ", aOfMeasBrightValue, 0, aOfMeasBrightValue.Length, DumpType.INTEGER, 12);
                    oWellData.DataDictionary.Add("PREPARE.MEASBRIGHT.COUNTS", aOfMeasBrightValue);
                }
            }
            else
            {
                throw MeasurementException.PrepareData("ABS.PREPARE.MEASBRIGHT.COUNTS");
            }

            if (dataArray.TryGetValue("ABS.PREPARE.REFGAIN.COUNTS", out oValue))
            {
                int[] aOfRefGainValue = (int[])oValue;
                Logging.InfoDump("Prepare RefGain Counts : ", aOfRefGainValue, 0, aOfRefGainValue.Length, DumpType.INTEGER, 12);
                oWellData.DataDictionary.Add("PREPARE.REFGAIN.VALUE", aOfRefGainValue);
            }

            if (dataArray.TryGetValue("ABS.PREPARE.REFDARK.COUNTS", out oValue))
            {
                int[] aOfRefDarkValue = (int[])oValue;
                Logging.InfoDump("Prepare RefDark Counts : ", aOfRefDarkValue, 0, aOfRefDarkValue.Length, DumpType.INTEGER, 12);
                oWellData.DataDictionary.Add("PREPARE.REFDARK.COUNTS", aOfRefDarkValue);
            }

            if (dataArray.TryGetValue("ABS.PREPARE.REFBRIGHT.COUNTS", out oValue))
            {
                int[] aOfRefBrightValue = (int[])oValue;
                Logging.InfoDump("Prepare RefBright Counts : ", aOfRefBrightValue, 0, aOfRefBrightValue.Length, DumpType.INTEGER, 12);
                oWellData.DataDictionary.Add("PREPARE.REFBRIGHT.COUNTS", aOfRefBrightValue);
            }

            if (dataArray.TryGetValue("ABS.PREPARE.TICKER", out oValue))
            {
                int[] asTicker = (int[])oValue;
                Logging.InfoDump("Prepare Tickers : ", asTicker, 0, asTicker.Length, DumpType.INTEGER, 12);
                oWellData.DataDictionary.Add("PREPARE.TICKER", asTicker);

                // LabelId is 1-based, so label 1 gives index 0. The first ticker value is
                // multiplied by 1000; for example, 250 becomes 250,000. That value is stored for
                // that label action and for the whole reading, both under the active well name.
                int iIndex = oWellData.LabelId - 1;
                oWellData.RunState.RunTickers.SetTicker(oWellData.ReadingAction[iIndex].ID, oWellData.RunState.ActiveWellName, new RunTicker((ulong)asTicker[0] * 1000));
                oWellData.RunState.RunTickers.SetTicker(oWellData.ReadingAction.ID, oWellData.RunState.ActiveWellName, new RunTicker((ulong)asTicker[0] * 1000));
            }
            else
            {
                // Without a ticker from the instrument, only the reading's ticker is set, using
                // the current tick count.
                oWellData.RunState.RunTickers.SetTicker(oWellData.ReadingAction.ID, oWellData.RunState.ActiveWellName, RunTicker.TickCount);
            }

            oWellData.DataDictionary.Add("PREPARE.VALIDATION", new string[1] { "VALID" });

            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug("MCS Sending Prepare Well Data for: " + oWellData.RunState.ActiveWellName);
            }
            McsManager.GetMcs().SendMessage(oWellData);
            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug("MCS Sending done. Return to Scan Data");
            }
        }

        /// <summary>
        /// Removes entries named ABS.PREPARE.REF with well identifier PREPARE POSITION from the
        /// front of the well-data queue, stopping at the first entry of any other kind. For
        /// example, [prepare, prepare, A1, prepare] becomes [A1, prepare]. Prepare entries behind a
        /// real well stay in the queue.
        /// </summary>
        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            if(m_queueWellData.Count > 0)
            {
                do
                {
                    AbsorbanceWellData oWellData = m_queueWellData.Peek() as AbsorbanceWellData;
                    if((oWellData.DataName == "ABS.PREPARE.REF") && (oWellData.WellIdentifier == "PREPARE POSITION"))
                    {
                        oWellData = m_queueWellData.Dequeue() as AbsorbanceWellData;
                        continue;
                    }
                    
                    break;
                } while (m_queueWellData.Count > 0);
            }
        }

        /// <summary>
        /// A null argument returns at once. Otherwise one queued well-data entry is taken and the
        /// data is treated in one of four shapes, depending on the MULTIPACKETS and MULTICHANNEL
        /// header keys: neither, packets only, channels only, or both.
        /// </summary>
        public override void HandleScanData(object data)
        {
            if (data == null)
            {
                return;
            }

            Dictionary<string, object> dataArray = data as Dictionary<string, object>;
            AbsorbanceWellData oWellData = DequeueWellData() as AbsorbanceWellData;

            int nNrOfPackets;
            bool bMultiPacket = IsMultiPacket(dataArray, out nNrOfPackets);

            int nNrOfChannels;
            bool bMultiChannel = IsMultiChannel(dataArray, out nNrOfChannels);

            // Multi-packet data is always flagged. Multichannel data is flagged only when
            // m_bMultiChannel is set and the data is not also multi-packet.
            if (bMultiPacket)
            {
                oWellData.DataDictionary.Add("SCAN.HEADER.MULTIPACKET", true);
            }
            else if (bMultiChannel)
            {
                if (m_bMultiChannel)
                {
                    oWellData.DataDictionary.Add("SCAN.HEADER.MULTICHANNEL", true);
                }
            }

            // Exactly one of packets or channels: the first entry is widened to several wells and
            // the data is handled as one multi-well frame.
            if ((bMultiPacket && !bMultiChannel) || (!bMultiPacket && bMultiChannel))
            {
                if (bMultiPacket)
                {
                    // For packets only, every packet is one well. With 3 packets, the entry
                    // already taken becomes the first well and two more entries are taken from the
                    // queue.
                    oWellData = EnqueueAbsorbanceWellData(oWellData, dataArray, nNrOfPackets, Logging);
                }
                else if (bMultiChannel)
                {
                    // With m_bMultiChannel false no extra wells are gathered here, and the entry
                    // keeps whatever WellIdentifiers it already has.
                    if (m_bMultiChannel == true)
                    {
                        oWellData = EnqueueAbsorbanceWellData(oWellData, dataArray, nNrOfChannels, Logging);
                    }
                }

                int nNrOfMeasurementWells = oWellData.WellIdentifiers.Length;
                
                oWellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);

                StringBuilder oStringBuilder = new StringBuilder(1024);
                oStringBuilder.AppendFormat("SCAN over {0} Wells in MeasNr={1} Cycle={2}", nNrOfMeasurementWells, oWellData.MeasurementNumber, oWellData.CycleInfo.Length > 0 ? oWellData.CycleInfo : "NO_CYCLE");
                for (int i = 0; i < nNrOfMeasurementWells; i++)
                {
                    oStringBuilder.Append(Environment.NewLine);
                    oStringBuilder.AppendFormat("     Data Well={0} [Row={1}/Col={2}]", oWellData.WellIdentifiers[i], oWellData.Rows[i], oWellData.Columns[i]);
                }

                Logging.Info(oStringBuilder.ToString());

                bool bValidMeasurement = false;

                int iScanPerDataCount = -1;
                int iHeaderPerDataCount = -1;

                // The header step returns iScanPerDataCount, which the signal step needs. Each
                // step is given the well-data entry to fill, and the validation step's result
                // decides the flag passed on to SendAbsorbanceScanData.
                HandleAbsorbanceScanDataMultiPacket oHandleData = new HandleAbsorbanceScanDataMultiPacket(oWellData, dataArray, Logging, m_nPreferredChannel);
                oHandleData.HandleAbsorbanceScanDataHeader(out iScanPerDataCount, out iHeaderPerDataCount);
                oHandleData.HandleAbsorbanceScanDataSignalRefTicker(out int[][] anMeasSignal, out int[][] anRefSignal, out int[][] anTicker, iScanPerDataCount, nNrOfMeasurementWells);
                oHandleData.HandleAbsorbanceScanDataCalc(out double[] afCalcFcorr, out double[] afCalcODMax, out double[] afCalcTmCorr, nNrOfMeasurementWells);
                oHandleData.HandleAbsorbanceScanDataTransmission(out double[][] afSignalTransmissionValues, out double[] afSignalTransmissionMean, out double[] afSignalTransmissionStd, out double[] afSignalODValue, nNrOfMeasurementWells);
                bValidMeasurement = oHandleData.HandleAbsorbanceScanDataValidation(out string[] strData, out string[][] astrDataDetails, nNrOfMeasurementWells);

                m_sValidationError = oHandleData.ValidationError;
                SendAbsorbanceScanData(oWellData, Logging, bValidMeasurement == false);
                return;
            }
            else
            {
                // With both packets and channels, each packet is split out and handled as its own
                // multi-well frame, with its own well-data entry and its own send.
                if (bMultiPacket == true && bMultiChannel == true)
                {
                    for (int iActPacket = 0; iActPacket < nNrOfPackets; iActPacket++)
                    {
                        AbsorbanceWellData outoscanWellData = new AbsorbanceWellData(oWellData);
                        outoscanWellData.MultiPacketInfo = iActPacket.ToString() + ":" + nNrOfPackets.ToString();

                        // Every signal array has the packet as its first dimension. Reference
                        // counts and validation details are optional; the other keys must be
                        // present, since a missing one makes the indexer throw.
                        int[][][] anMeasSignal = dataArray["ABS.SCAN.SIGNAL.MEAS.COUNTS"] as int[][][];
                        int[][][] anRefSignal = null;
                        if (dataArray.ContainsKey("ABS.SCAN.SIGNAL.REF.COUNTS"))
                        {
                            anRefSignal = dataArray["ABS.SCAN.SIGNAL.REF.COUNTS"] as int[][][];
                        }

                        int[][][] anTicker = dataArray["ABS.SCAN.SIGNAL.TICKER"] as int[][][];                        
                        double[][] afCalcFcorr = dataArray["ABS.SCAN.SIGNAL.CALC.FCORR"] as double[][];
                        double[][] afCalcODMax = dataArray["ABS.SCAN.SIGNAL.CALC.ODMAX"] as double[][];
                        double[][] afCalcTmCorr = dataArray["ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION"] as double[][];
                        double[][][] afSignalTransmissionValues = dataArray["ABS.SCAN.SIGNAL.TRANSMISSION.VALUES"] as double[][][];
                        double[][] afSignalTransmissionMean = dataArray["ABS.SCAN.SIGNAL.TRANSMISSION.MEAN"] as double[][];
                        double[][] afSignalTransmissionStd = dataArray["ABS.SCAN.SIGNAL.TRANSMISSION.STD"] as double[][];
                        double[][] afSignalODValue = dataArray["ABS.SCAN.SIGNAL.OD.VALUE"] as double[][];
                        string[][] strData = dataArray["ABS.SCAN.SIGNAL.VALIDATION"] as string[][];
                        string[][][] astrDataDetails = null;
                        if (dataArray.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", out object oValue))
                        {
                            astrDataDetails = oValue as string[][][];
                        }

                        // Builds a per-packet dictionary with the three header keys and this
                        // packet's slice of each signal key, using the same key names, so the
                        // multi-packet handler reads one packet at a time.
                        Dictionary<string, object> multicyclus = new Dictionary<string, object>();
                        multicyclus.Add("ABS.SCAN.HEADER.INSTRUMENT", dataArray["ABS.SCAN.HEADER.INSTRUMENT"]);
                        multicyclus.Add("ABS.SCAN.HEADER.LABEL", dataArray["ABS.SCAN.HEADER.LABEL"]);
                        multicyclus.Add("ABS.SCAN.HEADER.EXFILTER", dataArray["ABS.SCAN.HEADER.EXFILTER"]);

                        multicyclus.Add("ABS.SCAN.SIGNAL.MEAS.COUNTS", anMeasSignal[iActPacket]);
                        if(anRefSignal != null)
                        {
                            multicyclus.Add("ABS.SCAN.SIGNAL.REF.COUNTS", anRefSignal[iActPacket]);
                        }
                        multicyclus.Add("ABS.SCAN.SIGNAL.TICKER", anTicker[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.CALC.FCORR", afCalcFcorr[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.CALC.ODMAX", afCalcODMax[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION", afCalcTmCorr[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES", afSignalTransmissionValues[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN", afSignalTransmissionMean[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.TRANSMISSION.STD", afSignalTransmissionStd[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.OD.VALUE", afSignalODValue[iActPacket]);
                        multicyclus.Add("ABS.SCAN.SIGNAL.VALIDATION", strData[iActPacket]);
                        if (astrDataDetails != null)
                        {
                            multicyclus.Add("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", astrDataDetails[iActPacket]);
                        }

                        // Packet 0 uses a copy of the entry taken at the top; each later packet
                        // takes a fresh entry from the queue and marks it multi-packet.
                        if (iActPacket > 0)
                        {
                            AbsorbanceWellData oDequeueWellData = DequeueWellData() as AbsorbanceWellData;
                            outoscanWellData = new AbsorbanceWellData(oDequeueWellData);
                            outoscanWellData.DataDictionary.Add("SCAN.HEADER.MULTIPACKET", true);
                        }

                        // Sets the number of wells per packet: the channel count when
                        // m_bMultiChannel is set, otherwise 1. With 2 packets and 4 channels, each
                        // packet gathers 3 more entries after its first, so 8 entries are used in
                        // total.
                        int iNrAct = nNrOfChannels;
                        if (!m_bMultiChannel)
                        {
                            iNrAct = 1;
                        }

                        outoscanWellData = EnqueueAbsorbanceWellData(outoscanWellData, dataArray, iNrAct, Logging);
                        // Set again because outoscanWellData may have been replaced above; the
                        // form is packet index and count, for example 1:3 for the second of three
                        // packets.
                        outoscanWellData.MultiPacketInfo = iActPacket.ToString() + ":" + nNrOfPackets.ToString();
                        outoscanWellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);

                        StringBuilder oStringBuilder = new StringBuilder(1024);
                        oStringBuilder.AppendFormat("SCAN over {0} Wells in MeasNr={1} Cycle={2}", nNrOfChannels, outoscanWellData.MeasurementNumber, outoscanWellData.CycleInfo.Length > 0 ? outoscanWellData.CycleInfo : "NO_CYCLE");
                        for (int i = 0; i < iNrAct; i++)
                        {
                            oStringBuilder.Append(Environment.NewLine);
                            oStringBuilder.AppendFormat("     Data Well={0} [Row={1}/Col={2}]", outoscanWellData.WellIdentifiers[i], outoscanWellData.Rows[i], outoscanWellData.Columns[i]);
                        }
                        Logging.Info(oStringBuilder.ToString());

                        bool bValidMeasurement = false;

                        int iScanPerDataCount = -1;
                        int iHeaderPerDataCount = -1;

                        int[][] anRefSignalInternal = null;

                        HandleAbsorbanceScanDataMultiPacket oHandleData = new HandleAbsorbanceScanDataMultiPacket(outoscanWellData, multicyclus, Logging, m_nPreferredChannel);
                        oHandleData.HandleAbsorbanceScanDataHeader(out iScanPerDataCount, out iHeaderPerDataCount);
                        oHandleData.HandleAbsorbanceScanDataSignalRefTicker(out int[][] anMeasSignalPacket, out anRefSignalInternal, out int[][] anTickerPacket, iScanPerDataCount, iNrAct);
                        oHandleData.HandleAbsorbanceScanDataCalc(out double[] afCalcFcorrPacket, out double[] afCalcODMaxPacket, out double[] afCalcTmCorrPacket, iNrAct);
                        oHandleData.HandleAbsorbanceScanDataTransmission(out double[][] afSignalTransmissionValuesPacket, out double[] afSignalTransmissionMeanPacket, out double[] afSignalTransmissionStdPacket, out double[] afSignalODValuePacket, iNrAct);
                        bValidMeasurement = oHandleData.HandleAbsorbanceScanDataValidation(out string[] strDataPacket, out string[][] astrDataDetailsPacket, iNrAct);

                        m_sValidationError = oHandleData.ValidationError;
                        SendAbsorbanceScanData(outoscanWellData, Logging, bValidMeasurement == false);
                    }
                    return;
                }
            }

            // Single-well path: the entry taken at the top is handled alone with the scalar
            // handler.
            oWellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);

            //Trace
            string strMessage = string.Format("SCAN for Well={0} Row={1}/Col={2}  MeasNr={3} Cycle={4}   [SystemTicker={5}]", oWellData.WellIdentifier, oWellData.Row, oWellData.Col, oWellData.MeasurementNumber, oWellData.CycleInfo.Length > 0 ? oWellData.CycleInfo : "no", Environment.TickCount);
            Logging.Info(strMessage);

            bool bValidMeasurementInternal = false;

            int iScanPerDataInternalCount = -1;
            int iHeaderPerDataInternalCount = -1;

            // The same five steps in the same order as the multi-packet handler, but with scalar
            // results for one well.
            HandleAbsorbanceScanData oHandleDataInternal = new HandleAbsorbanceScanData(oWellData, dataArray, Logging);
            oHandleDataInternal.HandleAbsorbanceScanDataHeader(out iScanPerDataInternalCount, out iHeaderPerDataInternalCount);
            oHandleDataInternal.HandleAbsorbanceScanDataSignalRefTicker(out int[] nMeasSignal, out int[] nRefSignal, out int[] anTickerInternal, iScanPerDataInternalCount);
            oHandleDataInternal.HandleAbsorbanceScanDataCalc(out double fCalcFcorr, out double fCalcODMax, out double fCalcTmCorr);
            oHandleDataInternal.HandleAbsorbanceScanDataTransmission(out double[] afSignalTransmissionValuesInternal, out double? fSignalTransmissionMean, out double? fSignalTransmissionStd, out double? fSignalODValue);
            bValidMeasurementInternal = oHandleDataInternal.HandleAbsorbanceScanDataValidation(out string strDataInternal, out string[] astrDataDetailsInternal);

            m_sValidationError = oHandleDataInternal.ValidationError;
            SendAbsorbanceScanData(oWellData, Logging, bValidMeasurementInternal == false);
        }

        /// <summary>
        /// Always sends the entry to the MCS first. When the flag argument is false, it then throws
        /// InvalidScanData with the stored validation error and the entry's XML, unless
        /// GlobalExceptionMode lists NoValidationExceptions.
        /// </summary>
        private void SendAbsorbanceScanData(AbsorbanceWellData oWellData, MeasurementLogging Logging, bool bValidMeasurement)
        {
            if (Logging.Log.IsDebugEnabled)
            {
                Logging.Debug("MCS Posting Scan Well Data for: " + oWellData.WellIdentifier + Environment.NewLine);
            }

            McsManager.GetMcs().SendMessage(oWellData);

            if (bValidMeasurement == false)
            {
                string oglobalExceptionMode = Garlario.At.Measurement.MeasurementServer.GlobalExceptionMode;
                // The mode string is split on '|' with empty parts dropped, and the option is
                // matched without regard to case. For example, Other|novalidationexceptions
                // matches.
                List<string> lisExceptionMode = new List<string>(oglobalExceptionMode.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

                bool bExitsOption = lisExceptionMode.Exists(delegate (string option)
                {
                    return String.Compare(option, "NoValidationExceptions", true) == 0;
                });

                if (bExitsOption == false)
                {
                    throw MeasurementException.InvalidScanData(m_sValidationError, oWellData.GetXml());
                }
            }
        }

        /// <summary>
        /// Reports multi-packet data from the presence of the header key; the packet count is 0
        /// when the key is absent.
        /// </summary>
        private bool IsMultiPacket(Dictionary<string, object> dataArray, out int nNrOfPackets)
        {
            nNrOfPackets = 0;

            if (dataArray.TryGetValue("ABS.SCAN.HEADER.MULTIPACKETS", out object oValue))
            {
                nNrOfPackets = (int)oValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports multichannel data from the presence of the header key; the channel count is 0
        /// when the key is absent.
        /// </summary>
        private bool IsMultiChannel(Dictionary<string, object> dataArray, out int nNrOfChannels)
        {
            nNrOfChannels = 0;

            if (dataArray.TryGetValue("ABS.SCAN.HEADER.MULTICHANNEL", out object oValue))
            {
                nNrOfChannels = (int)oValue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Widens one entry to iNrOfPackets wells. The entry itself supplies well 0, and wells 1 to
        /// n-1 come from entries taken off the queue, which are not sent separately. Well
        /// identifiers, rows and columns are written back as arrays. iNrOfPackets must be at least
        /// 1, since index 0 is always written.
        /// </summary>
        private AbsorbanceWellData EnqueueAbsorbanceWellData(AbsorbanceWellData oWellData, Dictionary<string, object> dataArray, int iNrOfPackets, MeasurementLogging Logging)
        {
            bool bMultipleReads = false;
            // Whether the entry has multiple reads is decided from the first entry only. Every
            // entry taken afterwards must then carry all six multiple-read keys with string and
            // int values, or the casts throw.
            if (oWellData.DataDictionary.TryGetValue("SCAN.MULTIPLEREADS", out object oValue))
            {
                bMultipleReads = true;
            }

            string[] strReads = null;
            string[] strReadPoint = null;
            int[] anGridX = null;
            int[] anGridY = null;
            int[] anOffsetX = null;
            int[] anOffsetY = null;

            if (bMultipleReads)
            {
                strReads = new string[iNrOfPackets];
                strReadPoint = new string[iNrOfPackets];
                anGridX = new int[iNrOfPackets];
                anGridY = new int[iNrOfPackets];
                anOffsetX = new int[iNrOfPackets];
                anOffsetY = new int[iNrOfPackets];
            }

            string[] wellId = new string[iNrOfPackets];
            uint[] row = new uint[iNrOfPackets];
            uint[] col = new uint[iNrOfPackets];

            wellId[0] = oWellData.WellIdentifier;
            row[0] = oWellData.Row;
            col[0] = oWellData.Col;

            if (bMultipleReads)
            {
                strReads[0] = (string)oWellData.DataDictionary["SCAN.MULTIPLEREADS"];
                strReadPoint[0] = (string)oWellData.DataDictionary["SCAN.MULTIPLEREADS.READPOINT"];
                anGridX[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.X"];
                anGridY[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.Y"];
                anOffsetX[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.X"];
                anOffsetY[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.Y"];
            }

            for (int i = 1; i < iNrOfPackets; i++)
            {
                AbsorbanceWellData dequeuedWellData = DequeueWellData() as AbsorbanceWellData;
                // Only the identifiers and dictionary values of the copy are read; it is not kept.
                AbsorbanceWellData newWellData = new AbsorbanceWellData(dequeuedWellData);

                wellId[i] = newWellData.WellIdentifier;
                row[i] = newWellData.Row;
                col[i] = newWellData.Col;

                if (bMultipleReads)
                {
                    strReads[i] = (string)newWellData.DataDictionary["SCAN.MULTIPLEREADS"];
                    strReadPoint[i] = (string)newWellData.DataDictionary["SCAN.MULTIPLEREADS.READPOINT"];
                    anGridX[i] = (int)newWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.X"];
                    anGridY[i] = (int)newWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.Y"];
                    anOffsetX[i] = (int)newWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.X"];
                    anOffsetY[i] = (int)newWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.Y"];
                }
            }

            oWellData.WellIdentifiers = wellId;
            oWellData.Rows = row;
            oWellData.Columns = col;

            if (bMultipleReads)
            {
                // After this, the six multiple-read keys hold arrays indexed by well instead of
                // the single values they held before.
                oWellData.DataDictionary["SCAN.MULTIPLEREADS"] = strReads;
                oWellData.DataDictionary["SCAN.MULTIPLEREADS.READPOINT"] = strReadPoint;
                oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.X"] = anGridX;
                oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.Y"] = anGridY;
                oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.X"] = anOffsetX;
                oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.Y"] = anOffsetY;
            }

            return oWellData;
        }

        /// <summary>
        /// Clearing the active reading and the cached states makes each reading in the next cycle
        /// go through a full RunPrepare on first use.
        /// </summary>
        public override void TerminateKineticCycle(int iCycle, IRunState oState, IActionList actionList)
        {
            ClearActiveReadingAction();
            m_RatioMeasurementStates.Clear();
            base.TerminateKineticCycle(iCycle, oState, actionList);
        }

        /// <summary>
        /// On auto-moving readers the start position is prepared for the first label. Cycle 0 runs
        /// the full measurement preparation followed by the reference prepare. Each later cycle
        /// re-prepares the measurement mode, makes the reference reading active and repeats its
        /// prepare. A negative cycle does nothing here.
        /// </summary>
        public override void PrepareMultilabelKineticCycle(int iCycle, IRunState oState)
        {
            if (oState.Reader.Movement.SupportsAutoMove && oState.IsFirstLabel)
            {
                PrepareKineticCycleStartPosition(oState);
            }

            if (iCycle == 0)
            {
                PrepareMeasurement(oState);
                RunPrepare(oState, ReferenceReadingAction);
            }
            else if (iCycle > 0)
            {
                ClearActiveReadingAction();
                PrepareMeasurementMode(oState);
                ActiveReadingAction = ReferenceReadingAction;
                RunPrepare(oState, ReferenceReadingAction);
            }
        }

        /// <summary>
        /// Clears the same per-cycle state as TerminateKineticCycle and then runs the inherited
        /// terminate step.
        /// </summary>
        public override void TerminateMultilabelKineticCycle(int iCycle, IRunState oState)
        {
            ClearActiveReadingAction();
            m_RatioMeasurementStates.Clear();
            RunTerminate(oState);
        }

        /// <summary>
        /// Calling HandleScanData with null returns at its first check, so the call changes no
        /// queue or field; it only makes the runtime compile that method before scan data arrives.
        /// </summary>
        void InitiateJITPrecompiling()
        {
            HandleScanData(null);
        }
    }
}
