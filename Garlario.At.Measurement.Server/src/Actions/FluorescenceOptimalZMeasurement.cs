/*
 * Finds, for each fluorescence label whose Z mode asks for it, the Z height at one well that gives
 * the strongest signal, and stores it in the run variable ZPOSITION.<label ID>.
 * RunOptimalZMeasurement walks the actions and labels, RunOptimalZMeasurementOverGridPosition
 * wraps one well in a grid path item and notifications, and ScanForOptimalZOverGridPosition
 * repeats Z scans while it tunes the gain. Each scan goes through ScanZOverGridPosition, which
 * enqueues well-data entries per Z point and hands this object to the reader call as handler.
 * HandleScanData takes those entries in turn, adds the count statistics and files each in
 * m_dataArray, where GetScanData finds the peak Z span. Gain, gain bounds, scan direction and the
 * ratio counter are instance state, so one search hands its final gain and direction on to the
 * next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Garlario.At.DocumentManagement;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Common;
using Garlario.At.Common;
using Garlario.At.Common.MathLib.Statistic;
using Garlario.At.Common.Results;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Server.Actions.Data;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// Passed as the handler object to ScanZSingleRatioReading and ScanZMultipleRatioReading, so
    /// scan results come back through HandleScanData and pair up with the entries queued by
    /// ScanZOverGridPosition.
    /// </summary>
    public class FluorescenceOptimalZMeasurement : MeasurementCommon, IHandleMeasurementData
    {
        /// <summary>
        /// Direction of the next full Z scan: Down runs from the highest allowed Z to the lowest,
        /// Up the other way.
        /// </summary>
        protected enum NEXTSCANZDIRECTION {Down=0, Up};
        #region Members

        /// <summary>
        /// Lower clamp for every gain the search may choose; ResetOptimalZSettings copies it into
        /// m_minGain. Nothing here assigns it, so it stays 0.
        /// </summary>
        private int m_minGainLimit;
        /// <summary>
        /// Floor used when a saturated gain is halved; reset from m_minGainLimit by
        /// ResetOptimalZSettings.
        /// </summary>
        private int m_minGain;

        /// <summary>
        /// A scan whose best mean is at or below this counts as too weak: the gain may only rise,
        /// and that scan can neither settle the peak position nor switch on the overload mode.
        /// </summary>
        private int m_minValue = 8000;
        /// <summary>
        /// A best mean at or above this counts as saturated and halves the gain; a scan whose peak
        /// entry has its lowest count at or above it cannot settle the peak position.
        /// </summary>
        private int m_maxValue = 65535;
        /// <summary>
        /// Target signal toward which CalculateOptimalGain steers the gain.
        /// </summary>
        private int m_destValue = 48000;

        /// <summary>
        /// Upper clamp for gains; copied into m_maxGain by ResetOptimalZSettings.
        /// </summary>
        private int m_maxGainLimit = 255;
        private int m_maxGain = 255;
        /// <summary>
        /// Gain each well search starts with; RunOptimalZMeasurement overwrites it with the final
        /// gain after every range.
        /// </summary>
        private int m_startGain = 60;

        /// <summary>
        /// Gain for the current Z scan; replaced after each scan and readable through CurrentGain.
        /// </summary>
        private int m_currentGain = 50;

        /// <summary>
        /// Reads per Z point, chosen from the instrument name at the start of each search.
        /// </summary>
        private int m_numberOfReads = 3;

        /// <summary>
        /// Counts the ranges already started for a ZPositionOnlyRatio label and is reset to 0 per
        /// label. While below 2 the gain is tuned; from 2 on the carried gain is kept, so that
        /// search ends after one scan.
        /// </summary>
        public int m_iZScanRatioCounter;
        /// <summary>
        /// Results of the current Z scan keyed by filters, Z and well measurement number; cleared
        /// at the start of each ScanZOverGridPosition and read by GetScanData.
        /// </summary>
        protected Dictionary<string, OptimalZWellData> m_dataArray = new Dictionary<string, OptimalZWellData>();


        /// <summary>
        /// Positions for multiple reads per well; filled once by PrepareMultipleReadsPerWell and
        /// kept for later calls on this instance.
        /// </summary>
        private GridPathItemList m_multipleGridPathItems;
        private int m_iGridPathPositions;
        private bool m_bIsMultiplReadPerWell;

        /// <summary>
        /// When set, only this label is enqueued and measured during a Z scan;
        /// RunOptimalZActionListOverGridPosition sets it before each search.
        /// </summary>
        private FluorescenceRatioLabel m_PreferredLabel;

        /// <summary>
        /// Lowest Z the scan may use; the effective bottom is the larger of this and the
        /// instrument's Z range minimum.
        /// </summary>
        private int m_iMinZPosition;
        /// <summary>
        /// Set to true by RunOptimalZMeasurement for ZPositionOnly and ZPositionOnlyRatio labels
        /// and not cleared there.
        /// </summary>
        private bool m_bZPositionOnlyMode;
        /// <summary>
        /// Starts as Down, the enum's zero value. It flips after every full scan and persists on
        /// this instance, so a search that ended after an odd number of full scans leaves the next
        /// well starting with Up.
        /// </summary>
        private NEXTSCANZDIRECTION m_NextScanDirection;

        #endregion
        #region constructor

        public FluorescenceOptimalZMeasurement()
            : base("FLUORESCENCE OPTIMAL Z")
        {
        }

        #endregion

        #region public properties

        public bool ZPositionOnlyMode
        {
            get { return m_bZPositionOnlyMode; }
            set { m_bZPositionOnlyMode = value; }
        }
        public int MinZPosition
        {
            get { return m_iMinZPosition; }
            set { m_iMinZPosition = value; }
        }
        public int DestMeasValue
        {
            get { return m_destValue; }
            set { m_destValue = value; }
        }

        public int MinMeasValue
        {
            get { return m_minValue; }
            set { m_minValue = value; }
        }

        public int StartGain
        {
            get { return m_startGain; }
            set { m_startGain = value; }
        }

        public int CurrentGain
        {
            get { return m_currentGain; }
        }

        /// <summary>
        /// Clamps a gain into the given range, testing the lower bound first; LimitGain(300, 0,
        /// 255) gives 255 and LimitGain(-1, 0, 255) gives 0.
        /// </summary>
        private int LimitGain(int iGain, int iMinLimit, int iMaxLimit)
        {
            if (iGain < iMinLimit)
            {
                return iMinLimit;
            }
            if (iGain > iMaxLimit)
            {
                return iMaxLimit;
            }
            return iGain;
        }


        protected NEXTSCANZDIRECTION NextScanDirection
        {
            get { return m_NextScanDirection; }
            set { m_NextScanDirection = value; }
        }
        /// <summary>
        /// Flips the stored direction; any value other than Down or Up, such as one cast from an
        /// integer, throws.
        /// </summary>
        private void ToggleScanDirection()
        {
            switch (m_NextScanDirection)
            {
                case NEXTSCANZDIRECTION.Down:
                    m_NextScanDirection = NEXTSCANZDIRECTION.Up;
                    break;
                case NEXTSCANZDIRECTION.Up:
                    m_NextScanDirection = NEXTSCANZDIRECTION.Down;
                    break;
                default:
                    throw new System.NotImplementedException("ToggleScanDirection for the current NextScanDirection");
            }
        }
        /// <summary>
        /// Restarts the gain search for a new well: both bounds open to their limits and the gain
        /// returns to m_startGain, which holds the previous search's final gain.
        /// </summary>
        protected void ResetOptimalZSettings()
        {
            m_minGain = m_minGainLimit;
            m_maxGain = m_maxGainLimit;
            m_currentGain = m_startGain;
        }
        #endregion

        public FluorescenceRatioLabel PreferredLabel
        {
            get { return m_PreferredLabel; }
            set
            {
                m_PreferredLabel = value;
            }
        }

        public override void HandlePrepareData(object data)
        {
        }

        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            // Throws on every call; this measurement offers no prepare-queue cleanup.
            throw new System.Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescenceOptimalZ.");
        }

        /// <summary>
        /// Turns one reader result into a finished OptimalZWellData: it takes the next queued
        /// entry, copies the label, filter and Z headers into the entry's DataDictionary, adds the
        /// count statistics through HandleScanDataMeasCounts and then sends the entry. A null
        /// result is ignored; a missing filter, Z or count entry throws MissingMeasurementResult,
        /// and a header key already in the dictionary makes Add throw.
        /// </summary>
        public override void HandleScanData(object data)
        {
            if (data == null)
            {
                return;
            }

            var dataArray = data as Dictionary<string, object>;
            // The entry comes from the queue ScanZOverGridPosition filled per Z point and
            // wavelength, so each result pairs with the entry enqueued at the same place in that
            // order.
            var oWellData = DequeueWellData() as OptimalZWellData;

            object dataItem;
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.LABEL", out dataItem))
            {
                int intLabel = (int) dataItem;
                // The header label is 1-based: label 2 selects ReadingAction[1] for the data name.
                oWellData.DataName = oWellData.ReadingAction[intLabel - 1].Name;
                oWellData.LabelId = intLabel;
                oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", intLabel);
            }
            int exFilter;
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.EXFILTER", out dataItem))
            {
                exFilter = (int) dataItem;
                oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", exFilter);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EXFILTER");
            }

            int emFilter;
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.EMFILTER", out dataItem))
            {
                emFilter = (int) dataItem;
                oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", emFilter);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EMFILTER");
            }
            int intZPosition;
            // Z is not part of the reader result; it is read from the entry's own dictionary under
            // SCAN.ZPOSITION, the key ScanZOverGridPosition passes in dataParams when enqueueing.
            if (oWellData.DataDictionary.TryGetValue("SCAN.ZPOSITION", out dataItem))
            {
                intZPosition = (int) dataItem;
                oWellData.DataDictionary.Add("SCAN.HEADER.ZPOSITION", intZPosition);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("SCAN.ZPOSITION");
            }
            bool isDouble = false;
            // When the ONELABELFP header is present and true, the counts are read from the key
            // with the _X suffix instead of the plain one.
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.ONELABELFP", out dataItem))
            {
                isDouble = (bool)dataItem;
            }

            if (!isDouble)
            {
                dataItem = HandleScanDataMeasCounts(dataArray, oWellData, dataItem, exFilter, emFilter, intZPosition, "");
            }
            else
            {
                dataItem = HandleScanDataMeasCounts(dataArray, oWellData, dataItem, exFilter, emFilter, intZPosition, "_X");
            }

            // Sent only after all headers and statistics are in the dictionary, so the message
            // carries the complete entry.
            McsManager.GetMcs().SendMessage(oWellData);
        }
        /// <summary>
        /// Looks up FLUO.SCAN.SIGNAL.MEAS&lt;sXY&gt;.COUNTS, so an empty sXY reads MEAS.COUNTS and
        /// _X reads MEAS_X.COUNTS. It stores the raw counts under two keys plus their mean and
        /// standard deviation, files the entry in m_dataArray, logs the counts with min, max, mean
        /// and std, and returns the count object found by the lookup in place of the incoming
        /// dataItem.
        /// </summary>
        private object HandleScanDataMeasCounts(Dictionary<string, object> dataArray, OptimalZWellData oWellData, object dataItem, int exFilter, int emFilter, int intZPosition, string sXY)
        {
            if (dataArray.TryGetValue("FLUO.SCAN.SIGNAL.MEAS" + sXY + ".COUNTS", out dataItem))
            {
                string measurementKey;
                int[] counts;
                double[] countsArr;
                double min, max, mean, std;
                string infoStr;
                // Example key: Ex=2|Em=5|ZPosition=1200|WellMeasurement=1, formatted with
                // InvariantCulture. The Dictionary.Add below throws if the same filters, Z and
                // measurement number arrive twice within one scan.
                measurementKey = string.Format(CultureInfo.InvariantCulture, "Ex={0}|Em={1}|ZPosition={2}|WellMeasurement={3}", 
                    exFilter, emFilter, intZPosition, oWellData.MeasurementNumber);
                counts = dataItem as int[];
                countsArr = Statistic.ToDouble(counts);
                min = Statistic.Min(countsArr);
                max = Statistic.Max(countsArr);
                mean = Statistic.Mean(countsArr);
                std = Statistic.Std(countsArr);
                oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", counts);
                oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE", counts);
                oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", mean);
                oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.STD", std);

                // Add data to the dictionary
                m_dataArray.Add(measurementKey, oWellData);

                infoStr = "Optimal Z Scan Signal Measurement Counts for " + oWellData.WellIdentifier +
                                " over ZPosition=" + intZPosition.ToString(CultureInfo.InvariantCulture);
                Logging.InfoDump(infoStr, counts, 0, counts.Length, DumpType.DumpInt, 0xC);

                infoStr = string.Format("Signal Min={0}  Max={1}  Mean={2}   Std={3}", min, max, mean, std);
                Logging.Info(infoStr);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.MEAS" + sXY + ".COUNTS");
            }
            return dataItem;
        }

        #region action handler methods

        /// <summary>
        /// Both factories create OptimalZWellData, the type HandleScanData casts dequeued entries
        /// to; this one uses MCSGuid, the overload the given id.
        /// </summary>
        public override MeasurementWellData NewWellData()
        {
            return new OptimalZWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(System.Guid uid)
        {
            return new OptimalZWellData(uid);
        }

        public override void PrepareGlobalSettings(IRunState oState)
        {
        }

        public override void PrepareMeasurementMode(IRunState oState)
        {
        }

        public override void RunPrepare(IRunState oState, RatioReadingActionBase reading)
        {
        }

        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            return false;
        }

        #endregion

        #region read methods


        /// <summary>
        /// Handles every label of one reading action by its Z mode. Scan modes search each
        /// configured range and store the found Z; Manual stores the configured Z; FromScan copies
        /// the Z already stored for the referenced label. Each result goes into the run variable
        /// ZPOSITION.&lt;label ID&gt;; labels without ZPosition are skipped.
        /// </summary>
        public void RunOptimalZMeasurement(IRunState oState, FluorescenceRatioReadingAction readingAction)
        {
            int iRow;
            int iColumn;
            int iRowCount;
            int iColumnCount;
            int iZPosition;
            string infoStr;
            string varName;
            foreach (FluorescenceRatioLabel label in readingAction)
            {
                if (label.ZPosition != null)
                {
                    // HACK: ZPositionOnly Mode requires that the expression for the Z is re-evaluated at RunTime. Not only at the PrepareTime. The check is to ensure
                    //       that we run this for the KineticStacker only. For Normal the expression is evaluated at the start of a Kinetic cycle and therefore
                    //       ZPositionOnly mode works as expected.
                    if (oState.KineticState.RunKineticAsStackerKinetic && 0 < oState.KineticState.CurrentCycle)
                    {
                       // For any stacker cycle after cycle 0, the scan modes are turned into
                       // Manual on the label itself, so this and later cycles reuse the Z stored
                       // through SetZPositionAt instead of scanning again; ZPositionOnlyRatio is
                       // left as it is and still scans.
                       if (ZPositionMode.ZPositionScan == label.ZPosition.Mode || ZPositionMode.ZPositionOnly == label.ZPosition.Mode)
                       {
                           label.ZPosition.Mode = ZPositionMode.Manual;
                       }
                       if (ZPositionMode.Manual == label.ZPosition.Mode)
                       {
                           // implicit rerun the expression evaluation
                           label.ZPosition.ZPosition = oState.KineticState.CurrentPlateSettings.PrepareSettings.GetZPositionAt(label.Name);
                       }
                    }
                    // An unknown mode throws ParameterOutOfRange; Manual and FromScan only copy
                    // values and do no measurement.
                    switch (label.ZPosition.Mode)
                    {
                        case ZPositionMode.ZPositionScan:
                        case ZPositionMode.ZPositionOnly:
                        case ZPositionMode.ZPositionOnlyRatio:
                            if (label.ZPosition.Mode == ZPositionMode.ZPositionOnly || label.ZPosition.Mode == ZPositionMode.ZPositionOnlyRatio)
                            {
                                m_bZPositionOnlyMode = true;
                            }
                            // Restarted per label; with ZPositionOnlyRatio it becomes 1 for the
                            // first range and 2 for the second, which stops gain tuning from the
                            // second range on.
                            m_iZScanRatioCounter = 0;
                            foreach (SampleCaseRange range in label.ZPosition.Ranges)
                            {
                                if (label.ZPosition.Mode.Equals(ZPositionMode.ZPositionOnlyRatio))
                                {
                                    m_iZScanRatioCounter++;
                                }
                    
                                // Only the start row and column of the range are used, so the
                                // search runs on a single well per range.
                                GetRectangularRange(oState, range, out iRow, out iColumn, out iRowCount, out iColumnCount);
                                RunOptimalZMeasurementOverGridPosition(oState, iRow, iColumn, readingAction, label);
                                // RunOptimalZActionListOverGridPosition has written the found Z
                                // into the label before this read, or thrown when no Z above 0 was
                                // found.
                                iZPosition = label.ZPosition.ZPosition.Value;
                                // HACK: ZPositionOnly Mode requires that the expression for the Z is re-evaluated at RunTime. Not only at the PrepareTime. The check is to ensure
                                //       that we run this for the KineticStacker only. For Normal the expression is evaluated at the start of a Kinetic cycle and therefore
                                //       ZPositionOnly mode works as expected.
                                if (oState.KineticState.RunKineticAsStackerKinetic)
                                {
                                    // Handle Z in case of Run < Kinetic < Script With ZPos < Scan
                                    oState.KineticState.CurrentPlateSettings.PrepareSettings.SetZPositionAt(label.Name, iZPosition);
                                }

                                infoStr = "Optimized ZPosition for label=" + label.ID
                                    + " and range=" + range.Range
                                    + ": Z=" + iZPosition;
                                Logging.Info(infoStr);

                                // Run variable name such as ZPOSITION.7 for label 7; FromScan
                                // labels look up this name through their RefID.
                                varName = GetZPositionVarName(label.ID);
                                oState.RunVariables.Set(varName, iZPosition);

                                infoStr = "Optimized ZPosition for label="
                                    + label.ID + " saved in internal variable: " + varName + "=" + iZPosition;
                                Logging.Info(infoStr);
                                // Because ResetOptimalZSettings restarts from StartGain, the next
                                // range or label begins its search with the gain that ended this
                                // one.
                                StartGain = CurrentGain;// in case next measurement doesn't have measured gain

                            }
                            break;
                        case ZPositionMode.Manual:
                            // Manual mode needs ZPosition.ZPosition to hold a value; Value on an
                            // empty nullable throws.
                            varName = GetZPositionVarName(label.ID);
                            int iZPos = label.ZPosition.ZPosition.Value;
                            oState.RunVariables.Set(varName, iZPos);
                            infoStr = "Manual ZPosition for label="
                            + label.ID + " saved in internal variable: " + varName + "=" + iZPos;
                            Logging.Info(infoStr);
                            break;
                        case ZPositionMode.FromScan:
                            string curVarName = GetZPositionVarName(label.ID);
                            string refName = GetZPositionVarName(label.ScriptBase.ZPosition.RefID);
                            // The referenced label must have been handled before this one so that
                            // its run variable holds an int.
                            int refValue = (int)oState.RunVariables.Get(refName);
                            // The copied Z is also written into this label, so its later
                            // measurements use the referenced label's result.
                            label.ZPosition.ZPosition = refValue;
                            oState.RunVariables.Set(curVarName, refValue);
                            infoStr = "Get ZPosition for label="
                                + label.ID + " from internal variable: " + refName + "=" + refValue;
                            Logging.Info(infoStr);

                            infoStr = "ZPosition for label="
                               + label.ID + " saved internal variable: " + curVarName + "=" + refValue;
                            Logging.Info(infoStr);
                            break;
                        default:
                            throw MeasurementException.ParameterOutOfRange("ZPositionMode");
                    }
                }
            }
        }

        /// <summary>
        /// Walks an action list depth first: exact FluorescenceRatioReadingAction instances are
        /// handled directly, other actions exposing sub-actions are searched recursively, and
        /// everything else is skipped.
        /// </summary>
        public void RunOptimalZMeasurement(IRunState oState, IList actionList)
        {
            ISubActionable subAction;
            foreach (Action action in actionList)
            {
                subAction = action as ISubActionable;
                // The exact type test means a subclass of FluorescenceRatioReadingAction is not
                // handled here; it is only descended into if it also exposes sub-actions.
                if (action.GetType() == typeof (FluorescenceRatioReadingAction))
                {
                    var readingAction = action as FluorescenceRatioReadingAction;
                    RunOptimalZMeasurement(oState, readingAction);
                }
                else if(subAction != null)
                {
                    RunOptimalZMeasurement(oState, subAction.Actions);
                }
            }
        }


        /// <summary>
        /// Runs the search at one well: it builds a one-cell grid path item for the given row and
        /// column, keeps it pushed on oState.GridPathItems while the search runs, brackets the
        /// search with ZOptimizing_Start and ZOptimizing_End notifications naming the position, and
        /// pops it afterwards. It returns 0; the found Z is left in the label.
        /// </summary>
        protected int RunOptimalZMeasurementOverGridPosition(IRunState oState, int iRow, int iColumn, FluorescenceRatioReadingAction action, FluorescenceRatioLabel label)
        {
            // Must come before the scan so the gain bounds and start gain are fresh for this well.
            ResetOptimalZSettings();

            var iter = new RectangularGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);

            // Start and end cell are the same, so the item covers exactly one well.
            GridPathItem posItem = iter.First(IterationStart.Dir, IterationDirection.DirRight, IterationStepping.StepRight,
                                               IterationOptimization.Stripe, iRow, iColumn, iRow, iColumn);

            oState.GridPathItems.Push(posItem);
            GridPosition position = posItem.From;

            var oNotification = new ActivityNotification(oState.RunGuid);
            oNotification.ID = label.ID;
            oNotification.TimeStamp = System.DateTime.Now;
            oNotification.ActivityDictionary.Add("ZOptimizing_Start", "");
            oNotification.ActivityDictionary.Add("SCAN.POSITION.NAME", position.GridPosName);
            McsManager.GetMcs().SendMessage(oNotification);

            // true lets the per-well multiple-read settings be prepared, although the scan itself
            // starts with single reads.
            RunOptimalZActionListOverGridPosition(oState, posItem.From, action, label, true);

            var oNotificationEnd = new ActivityNotification(oState.RunGuid);
            oNotificationEnd.ID = label.ID;
            oNotificationEnd.TimeStamp = System.DateTime.Now;
            oNotificationEnd.ActivityDictionary.Add("ZOptimizing_End", "");
            oNotificationEnd.ActivityDictionary.Add("SCAN.POSITION.NAME", position.GridPosName);
            McsManager.GetMcs().SendMessage(oNotificationEnd);

            oState.GridPathItems.Pop();

            return 0;  // by design
        }


        /// <summary>
        /// Same single-well setup for a plain action list, without the start and end notifications.
        /// </summary>
        protected int RunOptimalZMeasurementOverGridPosition(IRunState oState, int iRow, int iColumn, IList actionList)
        {
            ResetOptimalZSettings();
            var iter = new RectangularGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);

            GridPathItem posItem  = iter.First(IterationStart.Dir, IterationDirection.DirRight, IterationStepping.StepRight,
                                               IterationOptimization.Stripe, iRow, iColumn, iRow, iColumn);

            oState.GridPathItems.Push(posItem);
            RunOptimalZActionListOverGridPosition(oState, posItem.From, actionList, true);
            oState.GridPathItems.Pop();

            return 0;  // by design
        }


        /// <summary>
        /// Builds the run-variable name; refID 3 gives ZPOSITION.3.
        /// </summary>
        private static string GetZPositionVarName(int refID)
        {
            return string.Format("{0}.{1}", "ZPOSITION", refID);
        }

        /// <summary>
        /// Moves the plate to the well, prepares or clears the multiple-read state and, for scan
        /// modes, runs the Z search and stores its result in the label and in ZPOSITION.&lt;label
        /// ID&gt;. Manual and FromScan pass through unchanged, any other mode throws, and a
        /// subclass of FluorescenceRatioReadingAction is rejected by the exact type test.
        /// </summary>
        protected void RunOptimalZActionListOverGridPosition(IRunState oState, GridPosition pos,
                                                      FluorescenceRatioReadingAction readingAction,
                                                      FluorescenceRatioLabel label,
                                                      bool bMultipleReadsPerWellOptimization)
        {
            if (readingAction.GetType() != typeof(FluorescenceRatioReadingAction))
            {
                throw MeasurementException.ParameterOutOfRange("readingAction");
            }
            string infoStr;

            // The check avoids building the message string when info logging is off.
            if( Logging.Log.IsInfoEnabled)
            {
                infoStr = "Move to position : x=" + pos.CoordinateX + " y=" + pos.CoordinateY;
                Logging.Info(infoStr);
            }

            IMovementReader movementReader = oState.Reader.Movement;
            movementReader.MoveToAbsolute("MTP", "X", pos.CoordinateX, "Y", pos.CoordinateY);

            if (bMultipleReadsPerWellOptimization)
            {
                PrepareMultipleReadsPerWell(oState, readingAction);
            }
            else
            {
                m_bIsMultiplReadPerWell = false;
            }

            // Scan around the expected Z-Position for the highest signal
            string varName = GetZPositionVarName(label.ID);
            switch(label.ZPosition.Mode)
            {
                case ZPositionMode.ZPositionScan:
                case ZPositionMode.ZPositionOnly:
                case ZPositionMode.ZPositionOnlyRatio: 
                    int iZ = -1;
                    // Setting PreferredLabel makes the scan enqueue and measure only this label.
                    PreferredLabel = label;
                    iZ = ScanForOptimalZOverGridPosition(oState, pos, readingAction, label, false);
                    // A search that found no positive peak, such as the -1 midpoint produced when
                    // GetScanData had no usable entry, ends in CannotCalculateGain.
                    if (iZ <= 0)
                    {
                        throw MeasurementException.CannotCalculateGain();
                    }
                    label.ZPosition.ZPosition = iZ;
                    oState.RunVariables.Set(varName, iZ);
                break;
                default:
                    throw MeasurementException.ParameterOutOfRange("ZPositionMode");
                // Manual and FromScan are listed after default, which C# allows; they leave the
                // label unchanged.
                case ZPositionMode.Manual:
                case ZPositionMode.FromScan:
                    break;
            }


        }

        protected void RunOptimalZActionListOverGridPosition(IRunState oState, GridPosition pos,
                                                      IList actionList, bool bMultipleReadsPerWellOptimization)
        {
            foreach (Action subAction in actionList)
            {
            }
        }

        /// <summary>
        /// Scales the gain by the 6.8th root of destValue / currValue, capped at 100. For gain 60,
        /// signal 20000 and target 48000 the ratio is 2.4, its 6.8th root about 1.137, giving
        /// (int)68.2 = 68. A signal of 0 makes the double ratio infinite, so the cap yields gain ×
        /// 100.
        /// </summary>
        protected virtual int CalculateOptimalGain(int currentGain, int currValue, int destValue)
        {
            double de;
            de = System.Math.Pow(((double)destValue / (double)currValue), (1.0 / 6.8));
            de = System.Math.Min(de, 100);
            return (int) (currentGain * de);
        }

        /// <summary>
        /// Finds the scan entry with the highest mean count and the Z span of its plateau: equal
        /// means directly after the peak extend the span, the first lower mean closes it, and a
        /// later strictly higher mean starts a new peak. Returns that entry with its mean, min and
        /// max and the span ends; with no entry above mean 0 it returns null, mean 0 and both Z
        /// values -1.
        /// </summary>
        protected virtual OptimalZWellData GetScanData(ref double dataMean, ref double dataMin, ref double dataMax,
                                               ref int dataMaxZBottom, ref int dataMaxZTop)
        {
            double[] countData;
            double dataValue, dataValueMax, dataValueMin;
            object dataItem;
            OptimalZWellData dataItem2 = null;
            int zPosOfMaxBottom = -1;
            int zPosOfMaxTop = -1;
            bool dataInitialized = false;
            OptimalZWellData oWellData;
            
            dataMean = 0;
            dataValue = 0;
            dataValueMin = double.MaxValue;
            dataValueMax = double.MinValue;
            dataMin = double.MaxValue;
            dataMax = double.MinValue;
            
            // The span logic relies on entries being enumerated in the order the scan produced
            // them.
            foreach (KeyValuePair<string, OptimalZWellData> kEntry in m_dataArray)
            {
                oWellData = kEntry.Value;
                countData = Statistic.ToDouble(oWellData.MeasCountsData);
                dataValue = Statistic.Mean(countData);
                dataValueMax = Statistic.Max(countData);
                dataValueMin = Statistic.Min(countData);
                // Example: means 5, 9, 9, 4 at Z 100, 110, 120, 130 give bottom 110 and top 120;
                // the caller then takes 115 as the optimal Z.
                if (dataValue > dataMean)
                {
                    dataMean = dataValue;
                    dataMin = dataValueMin;
                    dataMax = dataValueMax;
                    dataItem2 = kEntry.Value;
                    
                    oWellData.DataDictionary.TryGetValue("SCAN.ZPOSITION", out dataItem);
                    zPosOfMaxBottom = (int) dataItem;
                    zPosOfMaxTop = zPosOfMaxBottom;
                    dataInitialized = true;
                }
                else if(dataInitialized)
                {
                    oWellData.DataDictionary.TryGetValue("SCAN.ZPOSITION", out dataItem);
                    if (dataValue == dataMean)
                    {
                        zPosOfMaxTop = (int)dataItem;
                    }
                    else
                    {
                        dataInitialized = false;
                    }
                }
            }
            // A downward scan meets the higher Z first, so the ends are sorted here to keep bottom
            // ≤ top for either direction.
            dataMaxZTop = System.Math.Max(zPosOfMaxBottom, zPosOfMaxTop);
            dataMaxZBottom = System.Math.Min(zPosOfMaxBottom, zPosOfMaxTop);
            return dataItem2;
        }

        /// <summary>
        /// For a label scanning its excitation or emission wavelength, sets the measurement range
        /// on label slot 0. Up to 100 steps are used, a range narrower than 100 uses its width as
        /// the step count, and the end is cut to a whole multiple of the step count: 400 to 650
        /// gives end 400 + 100 × (250 / 100) = 600 under integer division.
        /// </summary>
        protected virtual void OptimizeScanWavelengths(IRunState oState, FluorescenceRatioLabel label)
        {
            if (label.IsExScan)
            {
                NumRange r = new NumRange(label.ExFilter.Wavelength);
                int iWaveLenSteps = 100;
                if (r.Min + iWaveLenSteps > r.Max)
                {
                    iWaveLenSteps = r.Max - r.Min;
                }
                NumRange stepRange = new NumRange(r.Min, r.Min + iWaveLenSteps * ((r.Max - r.Min) / iWaveLenSteps),
                                                  iWaveLenSteps);
                IExcitation excitation = oState.Reader.Excitation;
                excitation.SetMeasurementExcitation(0, stepRange, System.Convert.ToInt32(label.ExFilter.Bandwidth),
                                                    System.Convert.ToInt32(label.ExFilter.Attenuation),
                                                    label.ExFilter.Usage);
            }
            else if (label.IsEmScan)
            {
                NumRange r = new NumRange(label.EmFilter.Wavelength);
                int iWaveLenSteps = 100;
                if (r.Min + iWaveLenSteps > r.Max)
                {
                    iWaveLenSteps = r.Max - r.Min;
                }
                NumRange stepRange = new NumRange(r.Min, r.Min + iWaveLenSteps * ((r.Max - r.Min) / iWaveLenSteps),
                                                  iWaveLenSteps);
                IEmission emission = oState.Reader.Emission;

                emission.SetMeasurementEmission(0, stepRange, System.Convert.ToInt32(label.EmFilter.Bandwidth),
                                                System.Convert.ToInt32(label.EmFilter.Attenuation),
                                                label.EmFilter.Usage);
            }
        }

        /// <summary>
        /// Repeats Z scans at one well while tuning the gain and returns the midpoint of the peak
        /// plateau from the last scan. Each pass sets the gain and start Z, scans, reads the peak
        /// through GetScanData and picks the next gain inside a bracket that narrows after every
        /// change. The loop ends when a full scan leaves the gain unchanged; in overload mode a
        /// pass remeasures only the last peak Z with the new gain.
        /// </summary>
        protected virtual int ScanForOptimalZOverGridPosition(IRunState oState, GridPosition pos, FluorescenceRatioReadingAction readingAction, FluorescenceRatioLabel label, bool bStartWithMultipleReadsPerWell)
        {
            // The instrument named BIO takes 15 reads per Z point, every other instrument 3.
            if (oState.Reader.Information.GetInstrumentName().Equals("BIO"))
            {
                m_numberOfReads = 15;
            }
            else
            {
                m_numberOfReads = 3;
            }

            FluorescenceRatioReadingAction FluoReadingAction = readingAction;
            FluorescenceRatioLabel ZPosLabel = null;
            PrepareGlobalSettings(oState);

          
            IMeasurement measurement = oState.Reader.Measurement;
            ITiming timing = oState.Reader.Timing;
            IReading reading = oState.Reader.Reading;
            IGain gain = oState.Reader.Gain;
            IMovementReader movementReader = oState.Reader.Movement;
            IPosition position = oState.Reader.Position;


            // Prepare whole iteration to run the score
            NumRange zrange = position.GetPositionRange("FIL", "Z");
            int iZMax = zrange.Max;
            // The search range is the instrument's FIL Z range, raised at the bottom to
            // MinZPosition.
            int iZMin = System.Math.Max(this.MinZPosition, zrange.Min);
            // The first prepare Z is the end from which the next full scan starts.
            int iMiddlePos = NextScanDirection == NEXTSCANZDIRECTION.Down ? iZMax : iZMin;

            // stripe optimization
            int iOptimalZPos = 2000;

            // Local gain bracket; it starts from the bounds set by ResetOptimalZSettings and
            // tightens within this search only.
            int minGain = m_minGain;
            int maxGain = m_maxGain;

            bool bStartWithMultReadsPerWell = bStartWithMultipleReadsPerWell;

            GridPosition recentGridPosition = pos;

            // With a preferred label only label slot 0 is configured, using the Z-specific filters
            // from GetZPosLabel; otherwise read count, delay and Z are set for every label slot of
            // the action.
            if (null != PreferredLabel)
            {
                // If Gain Mode is manual and this is the first ratio between label 1 and label2 the gain 
                // of label 1 is measured
                // If we run an optimal Z with Ratio and Manual Gain, we need to measure gain of preferred label
                if (GainMode.Manual == PreferredLabel.Gain.Mode && m_iZScanRatioCounter < 2)
                {
                    // A manual gain replaces the carried gain only while the ratio counter is
                    // below 2, i.e. for non-ratio labels and the first range of a ratio label.
                    m_currentGain = PreferredLabel.Gain.Gain;
                }
                measurement.SetNumberOfLabels(1);
                reading.SetPrepareRead(0, "NUMBER", m_numberOfReads);
                position.SetPreparePosition("Z", iMiddlePos);

                // The preferred label is swapped for its Z-filter copy before the filters are
                // sent.
                ZPosLabel = GetZPosLabel(PreferredLabel);
                IEmission emission = oState.Reader.Emission;
                IExcitation excitation = oState.Reader.Excitation;
                excitation.SetPrepareExcitation(new NumRange(ZPosLabel.ExFilter.Wavelength),
                                                System.Convert.ToInt32(ZPosLabel.ExFilter.Bandwidth),
                                                System.Convert.ToInt32(ZPosLabel.ExFilter.Attenuation),
                                                ZPosLabel.ExFilter.Usage);
                emission.SetPrepareEmission(new NumRange(ZPosLabel.EmFilter.Wavelength),
                                            System.Convert.ToInt32(ZPosLabel.EmFilter.Bandwidth),
                                            System.Convert.ToInt32(ZPosLabel.EmFilter.Attenuation),
                                            ZPosLabel.EmFilter.Usage);

                FluorescenceRatioReadingAction.SendMeasurementParameters(oState, 0, ZPosLabel);

                // Read count, zero read delay and start Z go to slot 0 only, matching
                // SetNumberOfLabels(1).
                reading.SetMeasurementRead(0, "NUMBER", m_numberOfReads);
                timing.SetMeasurementTime(0, "READDELAY", 0);
                position.SetMeasurementPosition(0, "Z", iMiddlePos);

                // one wavelength label requirement
                OptimizeScanWavelengths(oState, ZPosLabel);
            }
            else
            {
                // If Gain Mode is manual and this is the first ratio between label 1 and label2 the gain 
                // of label 1 is measured
                // If we run an optimal Z with Ratio and Manual Gain, we need to measure both labels at least once.
                if (GainMode.Manual == label.Gain.Mode && m_iZScanRatioCounter < 2)
                {
                    m_currentGain = label.Gain.Gain;
                }

                ZPosLabel = GetZPosLabel(label);
                FluorescenceRatioReadingAction.SendMeasurementParameters(oState, 0, ZPosLabel);                
                reading.SetPrepareRead(0, "NUMBER", m_numberOfReads);
                position.SetPreparePosition("Z", iMiddlePos);
                // Every label slot of the action gets the read count, zero delay and start Z.
                for (int iLabelIndex = 0; iLabelIndex < readingAction.Labels.Count; iLabelIndex++)
                {
                    reading.SetMeasurementRead(iLabelIndex, "NUMBER", m_numberOfReads);
                    timing.SetMeasurementTime(iLabelIndex, "READDELAY", 0);
                    position.SetMeasurementPosition(iLabelIndex, "Z", iMiddlePos);
                }

                // one wavelength label requirement
                OptimizeScanWavelengths(oState, ZPosLabel);
            }
            
            string infoStr = string.Format(CultureInfo.InvariantCulture, "Optimal Z calculation over the specified range on position name={0} over x={1}/y={2}",
                recentGridPosition.GridPosName, recentGridPosition.CoordinateX, recentGridPosition.CoordinateY);
            
             Logging.Info(infoStr);
            // Drops entries left from earlier work so the queue holds only this search's scan
            // points.
            ClearWellDataQueue();
            // Holds the peak midpoint of the latest scan; before any scan it is iZMin.
            int iMiddlePosPrevRun = iZMin;
            int iIteration = 0;
            // Overload mode: the next pass measures only the last peak Z instead of the full
            // range.
            bool bOverLoad = false;

            while (true)
            {
                if (Logging.Log.IsInfoEnabled)
                {
                    infoStr = string.Format(CultureInfo.InvariantCulture,
                        "SCANZ with gain={0} ({1}<={2}<={3}) ",
                          m_currentGain, minGain, m_currentGain, maxGain);
                    Logging.Info(infoStr);
                }
                // The gain is set on label slot 0 only.
                gain.SetMeasurementGain(0, "VALUE", m_currentGain); // meas gain
                // A full scan starts at the end given by the direction, iZMax for Down and iZMin
                // for Up; an overload pass sits at the last peak midpoint.
                if (!bOverLoad)
                {
                    iMiddlePos = NextScanDirection == NEXTSCANZDIRECTION.Down ? iZMax : iZMin; 
                }
                else
                {
                    iMiddlePos = iMiddlePosPrevRun;
                }
                position.SetPreparePosition("Z", iMiddlePos); // for ref in meas

                if (null != PreferredLabel)
                {
                    position.SetMeasurementPosition(0, "Z", iMiddlePos);
                }
                else
                {
                    for (int iLabelIndex = 0; iLabelIndex < readingAction.Labels.Count; iLabelIndex++)
                    {
                        position.SetMeasurementPosition(iLabelIndex, "Z", iMiddlePos);
                    }
                }

                measurement.Prepare("NOREF", this);
                // Once the peak has been settled, recentGridPosition is the peak entry's position,
                // so later passes move there.
                movementReader.MoveToAbsolute("MTP", "X", recentGridPosition.CoordinateX, "Y", recentGridPosition.CoordinateY);

                if (!bOverLoad)
                {
                    int iZStep = 1;
                    // This value is passed as the number of Z points: a Z range of 1000 to 31000
                    // gives 30000 / 300 = 100 points, which ScanZOverGridPosition spaces about 303
                    // apart; a range below 600 gives 1 point, only the start Z.
                    iZStep = System.Math.Max(1, (iZMax - iZMin) / 300);

                    if (NextScanDirection == NEXTSCANZDIRECTION.Down)
                    {
                        ScanZOverGridPosition(oState, recentGridPosition, iZMax, iZMin, iZStep, FluoReadingAction, bStartWithMultReadsPerWell);
                    }
                    else
                    {
                        ScanZOverGridPosition(oState, recentGridPosition, iZMin, iZMax, iZStep, FluoReadingAction, bStartWithMultReadsPerWell);
                    }
                    // Flipped after every full scan so successive full scans alternate their
                    // direction.
                    ToggleScanDirection();
                }
                else
                {
                    // in case of an overload, we take the same position again.
                    // we go in one step steps.
                    int iZStep = 1;

                    // From and to are the same Z, so one point is measured.
                    ScanZOverGridPosition(oState, recentGridPosition, iMiddlePos, iMiddlePos, iZStep, FluoReadingAction, bStartWithMultReadsPerWell);
                }

                iIteration++;

                // OK scan is done, check if gain is ok
                // we only take the max over the whole scan 
                double averageMax = 0;
                double dataMax = double.MinValue;
                double dataMin = double.MaxValue;
                int iMaxZBottom = 0;
                int iMaxZTop = 0;
                // averageMax is the highest mean count of the scan; dataMin and dataMax are the
                // lowest and highest counts of that same entry.
                OptimalZWellData dataItem = GetScanData(ref averageMax, ref dataMin, ref dataMax, ref iMaxZBottom, ref iMaxZTop);
                // Integer midpoint of the plateau: bottom 110 and top 121 give 115.
                iMiddlePosPrevRun = (iMaxZBottom + iMaxZTop) / 2;

                // Entries not taken by HandleScanData are dropped before the next pass fills the
                // queue again.
                ClearWellDataQueue();

                int iNewGain = m_currentGain;
                // Gain tuning runs only while the ratio counter is below 2; otherwise iNewGain
                // stays equal to the gain, so the loop ends after this pass unless overload mode
                // is on.
                if (m_iZScanRatioCounter < 2)
                {
                    // Worked example from gain 60: a saturated mean sets maxGain 59 and halves to
                    // 30; a next mean of 5000 sets minGain 31, and CalculateOptimalGain gives 30 ×
                    // 9.6^(1/6.8) ≈ 41.8, i.e. 41, which lies inside 31 to 59.
                    if (averageMax >= m_maxValue)
                    {
                        maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                        iNewGain = System.Math.Max(m_minGain, m_currentGain / 2);
                    }
                    else if (averageMax <= m_minValue)
                    {
                        minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                        iNewGain = CalculateOptimalGain(m_currentGain, (int)averageMax, m_destValue);
                    }
                    else
                    {
                        iNewGain = CalculateOptimalGain(m_currentGain, (int)averageMax, m_destValue);
                    }

                    // Every change raises minGain above or lowers maxGain below the gain just
                    // tried, so the bracket closes in around the gains already measured.
                    iNewGain = LimitGain(iNewGain, minGain, maxGain);
                    if (iNewGain > m_currentGain)
                    {
                        minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                    }
                    else if (iNewGain < m_currentGain)
                    {
                        maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                    }
                }


                // An unchanged gain ends the search after a full scan; after an overload pass it
                // instead leads to one more full scan in the direction chosen below.
                if (iNewGain == m_currentGain)
                {
                    if( !bOverLoad)
                    {
                        break;
                    }

                    // the switch statement below is neccessary. Since the only direction to go is the one NOT taken
                    // the last time, we need to make sure that the direction is switched. atm ScanForOptimalZ is always started with
                    // NextScanDirection == NEXTSCANZDIRECTION.Down (i.E. top down). In case "bOverLoad" there was no switch between the
                    // NextScanDirection (see "if" wiht ToggleScanDirection some lines above). Therefore we run into an endless loop.
                    // Therefore we need to select here (depending on the iMiddlePos value) whether the NextScanDirection is correct or not.
                    // With the 'switch' we make sure that we ALWAYS scan into the opposite direction as defined by iMiddlePos.
                    NextScanDirection = (iZMax - iMiddlePos < iMiddlePos - iZMin) ? NEXTSCANZDIRECTION.Down : NEXTSCANZDIRECTION.Up;
                    bOverLoad = false;
                }
                else
                {
                    // Overload mode is switched on when the gain changed, the peak is a single Z
                    // point, the peak does not cover the whole range, and the mean was above
                    // m_minValue; the next pass then remeasures only that Z.
                    if ((iMaxZBottom > iZMin)
                        || (iMaxZTop < iZMax))
                    {
                        if (iMaxZBottom == iMaxZTop)
                        {
                            // only set overLoad, if we had a good value 
                            
                            if (averageMax > m_minValue)
                            {
                                bOverLoad = true;
                            }
                        }
                    }
                }

                m_currentGain = iNewGain;

                // The first scan whose peak is strong enough and whose peak entry is not saturated
                // settles the peak: the iteration number replaces the 2000 marker, so this block
                // runs at most once per search.
                if (averageMax >= m_minValue)
                {
                    if (dataMin < m_maxValue)
                    {
                        if (iOptimalZPos == 2000)
                        {
                            if (null == PreferredLabel)
                            {
                                // Without a preferred label, the peak entry's 1-based label
                                // selects the label whose filter settings are applied with the
                                // entry's excitation and emission wavelengths on slot 0.
                                label = readingAction[dataItem.Label - 1] as FluorescenceRatioLabel;
                                IExcitation excitation = oState.Reader.Excitation;
                                IEmission emission = oState.Reader.Emission;
                                excitation.SetMeasurementExcitation(0, dataItem.ExWavelength,
                                                                    System.Convert.ToInt32(label.ExFilter.Bandwidth),
                                                                    System.Convert.ToInt32(label.ExFilter.Attenuation),
                                                                    label.ExFilter.Usage);
                                emission.SetMeasurementEmission(0, dataItem.EmWavelength,
                                                                System.Convert.ToInt32(label.EmFilter.Bandwidth),
                                                                System.Convert.ToInt32(label.EmFilter.Attenuation),
                                                                label.EmFilter.Usage);
                            }

                            infoStr = "Fix the gain now on the peak EX=" + dataItem.ExWavelength+ " / EM=" + dataItem.EmWavelength + " on Position=" + dataItem.GridPos.GridPosName;
                            Logging.Info(infoStr);
                            iOptimalZPos = iIteration;
                            // Later passes move to and enqueue at a clone of the peak entry's grid
                            // position.
                            recentGridPosition = (GridPosition) dataItem.GridPos.Clone();

                            // From here on the passes use single reads per well.
                            bStartWithMultReadsPerWell = false;
                        }
                    }
                }
            }

            infoStr = string.Format(CultureInfo.InvariantCulture, "Optimal Z calculated after {0} scans with gain={1}",
                 iIteration, m_currentGain);
            Logging.Info(infoStr);
            
            // Plateau midpoint of the last scan; -1 when that scan left no entry with a positive
            // mean.
            return iMiddlePosPrevRun;
        }

        /// <summary>
        /// Returns a Clone of the label in which, when both Z-section filters are set, those
        /// filters replace the label's own and scanning is turned off; the passed-in label's
        /// properties are not assigned.
        /// </summary>
        private FluorescenceRatioLabel GetZPosLabel(FluorescenceRatioLabel PreferredLabel)
        {
            var label = (FluorescenceRatioLabel)PreferredLabel.Clone();

            // For Z-Measurement the user may have deactivated the ReferenceWavelength in the Z-Section
            // For getting the Z-Position the reference measurement has no relevance. We keep it activated for the the Z-Pos scan
            // For each other reading however, we deactivate the reference wavelength as defined in zPos
            // Note: The ZWavelengths are only used, if the ExWavelength, EmWavelength and the ZPos-Wavelength differ
            // in the currently running action. With multiple labels and multiple measurements we need to store the depend labels but we
            // lose the ZPosition association, so we store the ZPosition's wavelength values and rebuild the association for every 
            // measurement.
            if (label.ZPosition != null)
            {
                if (label.ZPosition.EmFilter != null && label.ZPosition.ExFilter != null)
                {
                    label.EmFilter = label.ZPosition.EmFilter;
                    label.ExFilter = label.ZPosition.ExFilter;
                    label.ScanType = ScanMode.NoneScan;
                }
            }
            return label;
        }

        /// <summary>
        /// Runs one Z scan at a grid position: it announces the scan, clears m_dataArray, enqueues
        /// well-data entries per Z point, matching label and wavelength (or per read point in
        /// multiple-read mode), starts the reader action with this object as handler, and announces
        /// the end. iZPoints is the number of Z values spread evenly from iFromZ to iToZ.
        /// </summary>
        private void ScanZOverGridPosition(IRunState oState, GridPosition pos, int iFromZ, int iToZ, int iZPoints,
                                           FluorescenceRatioReadingAction reading, bool bMultiplReadPerWell)
        {
            var oNotification = new ActivityNotification(oState.RunGuid);
            oNotification.ID = reading.ID;
            oNotification.TimeStamp = System.DateTime.Now;
            oNotification.ActivityDictionary.Add("ZOptimizing_Scan_Start", iZPoints);
            oNotification.ActivityDictionary.Add("SCAN.ZFROM", iFromZ);
            oNotification.ActivityDictionary.Add("SCAN.ZTO", iToZ);
            oNotification.ActivityDictionary.Add("SCAN.ZPOINTS", iZPoints);
            McsManager.GetMcs().SendMessage(oNotification);

            // Clearing here limits GetScanData to the points of this scan.
            m_dataArray.Clear();
            var p = new GridPathItem();
            p.AddGridPosition(pos);

            // With 1 point the step is 0 and only iFromZ is measured; from 31000 to 1000 with 100
            // points the step is -30000 / 99 ≈ -303.03.
            double step = (iZPoints > 1) ? ((iToZ-iFromZ)/((double) iZPoints - 1)) : 0.0;

            if (!bMultiplReadPerWell)
            {
                for (int iIndex = 0; iIndex < iZPoints; iIndex++)
                {
                    // The cast truncates toward zero: index 1 in that example gives 31000 +
                    // (int)(-303.03) = 30697.
                    var isz = iFromZ + (int) (step*iIndex);
                    var paramInd = 0;
                    foreach (FluorescenceRatioLabel label in reading)
                    {
                        // Only the preferred label is enqueued when one is set; paramInd counts
                        // just the enqueued labels, and paramInd + 1 is passed as the 1-based
                        // label number.
                        if (null == PreferredLabel || PreferredLabel == label)
                        {
                            var wlCount = label.NumberOfWavelengths;
                            if (label.ZPosition != null)
                            {
                                // With both Z filters set the label is measured at the one filter
                                // pair GetZPosLabel puts in place, so one entry per Z point is
                                // queued.
                                if (label.ZPosition.ExFilter != null && label.ZPosition.EmFilter != null)
                                {
                                    wlCount = 1;
                                }
                            }

                            for (int iWLCount = 0; iWLCount < wlCount; iWLCount++)
                            {
                                var dataParams = new Dictionary<string, object>();
                                dataParams.Add("SCAN.SINGLEREAD", true);
                                dataParams.Add("SCAN.ZPOSITION", isz);

                                var dataCtrl = new Dictionary<string, object>();
                                dataCtrl.Add("SCAN.GRIDPOSITION", pos);
                                // The Z value travels in dataParams under SCAN.ZPOSITION, which
                                // HandleScanData reads back and GetScanData uses to place the
                                // peak.
                                EnqueueWellData(oState, reading, "", pos.GridPosName, pos.GridY, pos.GridX,
                                                paramInd + 1, oState.Cycles.ToString(), dataParams, dataCtrl);
                            }
                            paramInd++;
                        }
                    }
                }

                var readingAction = new FluorescenceRatioReadingAction();
                readingAction.ScanZSingleRatioReading(oState, p, iFromZ, iToZ, iZPoints, this, Logging);
            }
            else
            {
                

                // Here paramInd starts at 0 and keeps counting across all read points, labels and
                // wavelengths, and that running index is passed as the label number.
                var paramInd = 0;
                var iCount = m_multipleGridPathItems.CountPositions;
                foreach (GridPathItem pathItem in m_multipleGridPathItems)
                {
                    foreach (GridPosition multReadpos in pathItem.GridPositions)
                    {
                        int wellLabelNumber = 0;
                        foreach (FluorescenceRatioLabel label in reading)
                        {
                            if (null == PreferredLabel || PreferredLabel == label)
                            {
                                for (int j = 0; j < label.NumberOfWavelengths; j++)
                                {
                                    // Read point from grid X and Y, e.g. 2/3, used both in the
                                    // parameter name and in the well identifier <position
                                    // name>[2/3].
                                    var readPoint = string.Format("{0}/{1}", multReadpos.GridX, multReadpos.GridY);
                                    string wlParamName = string.Format(CultureInfo.InvariantCulture, "{0}={1}:{2}[{3}]",
                                        ID, paramInd + 1, iCount, readPoint);
                                    string wellIdent = string.Format("{0}[{1}]", pos.GridPosName, readPoint);
                                    // The position object inside m_multipleGridPathItems is
                                    // renamed in place, so it keeps the last identifier built for
                                    // it.
                                    multReadpos.GridPosName = wellIdent;
                                    var dataParams = new Dictionary<string, object>();
                                    dataParams.Add("SCAN.MULTIPLEREADS", wlParamName);
                                    dataParams.Add("SCAN.MULTIPLEREADS.READPOINT", readPoint);
                                    dataParams.Add("SCAN.MULTIPLEREADS.GRID.X", multReadpos.GridX);
                                    dataParams.Add("SCAN.MULTIPLEREADS.GRID.Y", multReadpos.GridY);
                                    dataParams.Add("SCAN.MULTIPLEREADS.OFFSET.X", multReadpos.CoordinateX);
                                    dataParams.Add("SCAN.MULTIPLEREADS.OFFSET.Y", multReadpos.CoordinateY);
                                    var dataCtrl = new Dictionary<string, object>();
                                    dataCtrl.Add("SCAN.GRIDPOSITION", pos.Clone());
                                    EnqueueWellData(oState, reading, "", wellIdent, pos.GridY, pos.GridX,
                                                    paramInd, oState.Cycles.ToString(), dataParams, dataCtrl);
                                    paramInd++;
                                }
                                wellLabelNumber++;
                            }
                        }
                    }
                }
                var readingAction = new FluorescenceRatioReadingAction();
                // int _zPosition, int counts, int gain, ILoggingCommon loggingCommon
                readingAction.ScanZMultipleRatioReading(oState, p, m_multipleGridPathItems, 20000, 14000, 100, this,
                                                        Logging);
            }
            {
                // Sent for both branches after the reader action call returns.
                var oNotificationEnd = new ActivityNotification(oState.RunGuid);
                oNotificationEnd.ID = reading.ID;
                oNotificationEnd.TimeStamp = System.DateTime.Now;
                oNotificationEnd.ActivityDictionary.Add("ZOptimizing_Scan_End", iZPoints);
                McsManager.GetMcs().SendMessage(oNotificationEnd);
            }
        }


        /// <summary>
        /// Reads whether the action uses multiple reads per well and, the first time it does,
        /// caches its grid path items and position count; the cached list is reused by later calls
        /// on this instance, even for another action.
        /// </summary>
        private bool PrepareMultipleReadsPerWell(IRunState oState, FluorescenceRatioReadingAction readingAction)
        {
            m_bIsMultiplReadPerWell = readingAction.IsMultipleReadsPerWell(oState);
            if (m_bIsMultiplReadPerWell && null == m_multipleGridPathItems)
            {
                m_multipleGridPathItems = readingAction.MultipleReadsGridPathItems(oState);
                m_iGridPathPositions = m_multipleGridPathItems.CountPositions;
            }
            return m_bIsMultiplReadPerWell;
        }
        #endregion

    }
}
