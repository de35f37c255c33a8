/*
 * Finds, among the fluorescence ratio labels in an action tree, the label that reaches a usable
 * reference signal at the lowest reference gain. The RunOptimalRatioLabelMeasurement overloads
 * walk the tree and run one gain search per label at the plate home position. Each search step
 * calls ScanOverGridPosition, which queues one placeholder per wavelength and scans with this
 * object as data handler. HandleScanData fills those placeholders and files them in m_dataArray,
 * where GetScanData finds the brightest result. The gain bracket, current gain and reference value
 * are fields shared between labels, so searches run one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Common.MathLib.Statistic;
using Garlario.At.Common.Results;
using Garlario.At.Communication.Common;
using Garlario.At.Instrument.Server;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions.Data;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// MeasurementFluorescenceOptimalRatioLabel
    /// </summary>
    public class FluorescenceOptimalRatioLabelMeasurement : MeasurementCommon, IHandleMeasurementData
    {
        /// <summary>
        /// Last accepted reference signal mean. The low-signal test in the gain search also reads
        /// it, so a value left over from an earlier label changes how later low signals are
        /// treated.
        /// </summary>
        private int m_referenceValue = 0;
        /// <summary>
        /// Hard gain bounds of 0 and 255, which every computed gain is clamped to through
        /// LimitGain. m_minGain and m_maxGain are the working bracket, copied from these bounds on
        /// reset.
        /// </summary>
        private int m_minGainLimit = 0;
        private int m_minGain = 0;
        /// <summary>
        /// Lower end of the accepted signal band. The MinMeasValue property exposes this same
        /// field, so both names in the search test one value.
        /// </summary>
        private int m_minValue = 8000;
        /// <summary>
        /// Upper end of the band. A brightest-well mean at or above it counts as saturated and
        /// halves the gain.
        /// </summary>
        private int m_maxValue = 65535;
        /// <summary>
        /// Target mean that CalculateOptimalGain steers toward when the signal is too low.
        /// </summary>
        private int m_destValue = 48000;
        private int m_maxGainLimit = 255;
        private int m_maxGain = 255;
        /// <summary>
        /// Gain each label's search starts from. RunOptimalRatioLabelMeasurement moves it to the
        /// best gain found so far, so the next label starts near that gain.
        /// </summary>
        private int m_startGain = 60;
        private int m_currentGain = 50;
        /// <summary>
        /// Number of reads per scan, written into the cloned label's settings.
        /// </summary>
        private int m_numberOfReads = 3;
        /// <summary>
        /// Results of the current scan only, keyed by excitation filter, emission filter and
        /// measurement number. ScanOverGridPosition clears it before each scan, and Add throws on a
        /// repeated key.
        /// </summary>
        protected Dictionary<string, OptimalRatioLabelWellData> m_dataArray = new Dictionary<string, OptimalRatioLabelWellData>();
        /// <summary>
        /// Z position for the scan. RunOptimalRatioLabelMeasurement replaces it with the top of the
        /// FIL Z range before each pass.
        /// </summary>
        private int m_iZPosition = 18000;

        #region CTORS
        public FluorescenceOptimalRatioLabelMeasurement()
            : base("FLUORESCENCE OPTIMAL RATIO LABEL")
        {

        }
        #endregion

        #region PROPERTIES

        public int ZPosition
        {
            get { return m_iZPosition; }
            set { m_iZPosition = value; }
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
        public int ReferenceValue
        {
            get { return m_referenceValue; }
            set { m_referenceValue = value; }
        }
        public int StartGain
        {
            get { return m_startGain; }
            set { m_startGain = value; }
        }
        /// <summary>
        /// Set only by the gain search. After a label's search it holds the gain that search ended
        /// on.
        /// </summary>
        public int CurrentGain { get => m_currentGain; }
        #endregion

        /// <summary>
        /// Clamps a gain into iMinLimit..iMaxLimit; for example, LimitGain(256, 0, 255) gives 255.
        /// The lower limit is checked first, so if the limits cross, the lower one wins.
        /// </summary>
        private int LimitGain(int iGain, int iMinLimit, int iMaxLimit)
        {
            int limitG;
            if (iGain < iMinLimit)
            {
                limitG = iMinLimit;
            }
            else if (iGain > iMaxLimit)
            {
                limitG = iMaxLimit;
            }
            else
            {
                limitG = iGain;
            }
            return limitG;
        }

        #region METHODS

        /// <summary>
        /// Restores the working bracket to the hard limits and the current gain to the start gain.
        /// The search copies m_minGain and m_maxGain into its starting bracket, so a reset widens
        /// the next search.
        /// </summary>
        protected void ResetOptimalRatioLabelSettings()
        {
            m_minGain = m_minGainLimit;
            m_maxGain = m_maxGainLimit;
            m_currentGain = m_startGain;
        }

        public override void HandlePrepareData(object data)
        {

        }

        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescenceOptimalratioLabel.");
        }

        /// <summary>
        /// Called for each data block during ScanOverGridPosition. Each call consumes the next
        /// queued placeholder in queue order and fills it with filters, counts and statistics.
        /// </summary>
        public override void HandleScanData(object data)
        {
            if (data == null)
            {
                return;
            }

            Dictionary<string, object> dic = data as Dictionary<string, object>;
            OptimalRatioLabelWellData wellData = DequeueWellData() as OptimalRatioLabelWellData;

            object value;
            if (dic.TryGetValue("FLUO.SCAN.HEADER.LABEL", out value))
            {
                // The label number is 1-based: label 1 names the first entry of the reading
                // action.
                int labelNumber = (int)value;
                wellData.DataName = wellData.ReadingAction[labelNumber - 1].Name;
                wellData.LabelId = labelNumber;
                wellData.DataDictionary.Add("SCAN.HEADER.LABEL", labelNumber);
            }
            int exFilter;
            if (dic.TryGetValue("FLUO.SCAN.HEADER.EXFILTER", out value))
            {
                exFilter = (int)value;
                wellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", exFilter);
            }
            else
            {
                // A missing filter or count entry aborts with an exception rather than filing a
                // partial result.
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EXFILTER");
            }
            int emFilter;
            if (dic.TryGetValue("FLUO.SCAN.HEADER.EMFILTER", out value))
            {
                emFilter = (int)value;
                wellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", emFilter);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EMFILTER");
            }

            // calculating signal statistics of measurement values
            if (dic.TryGetValue("FLUO.SCAN.SIGNAL.MEAS.COUNTS", out value))
            {
                int[] dataArray = value as int[];
                double[] doubleDataArray = Statistic.ToDouble(dataArray);
                double min = Statistic.Min(doubleDataArray);
                double max = Statistic.Max(doubleDataArray);
                double mean = Statistic.Mean(doubleDataArray);
                double std = Statistic.Std(doubleDataArray);

                wellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", dataArray);

                string varDump
                    = string.Format("Optimal RatioLabel Scan Signal Measurement Counts for {0}", wellData.WellIdentifier);
                Logging.InfoDump(varDump, dataArray, 0, dataArray.Length, DumpType.Matrix, 12);
                string msg = string.Format("Measurement Signal Min={0}  Max={1}  Mean={2}   Std={3}", min, max, mean, std);
                Logging.Info(msg);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.MEAS.COUNTS");
            }
            // calculating signal statistics of reference values
            if (dic.TryGetValue("FLUO.SCAN.SIGNAL.REF.COUNTS", out value))
            {
                int[] dataArray = value as int[];
                double[] doubleDataArray = Statistic.ToDouble(dataArray);
                double min = Statistic.Min(doubleDataArray);
                double max = Statistic.Max(doubleDataArray);
                double mean = Statistic.Mean(doubleDataArray);
                double std = Statistic.Std(doubleDataArray);
                wellData.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", dataArray);
                // The reference counts, not the measurement counts, are also stored as the signal
                // value with their mean and standard deviation. As a result, GetScanData and the
                // gain search are driven by the reference channel.
                wellData.DataDictionary.Add("SCAN.SIGNAL.VALUE", dataArray);
                wellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", mean);
                wellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.STD", std);

                string varDump
                    = string.Format("Optimal RatioLabel Scan Signal Reference Counts for {0}", wellData.WellIdentifier);
                Logging.InfoDump(varDump, dataArray, 0, dataArray.Length, DumpType.Matrix, 12);
                string msg = string.Format("Reference Signal Min={0}  Max={1}  Mean={2}   Std={3}", min, max, mean, std);
                Logging.Info(msg);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.REF.COUNTS");
            }           
            // Example key: Ex=2|Em=5|WellMeasurement=1. Two results with the same filters and
            // measurement number in one scan make Add throw.
            string key = string.Format("Ex={0}|Em={1}|WellMeasurement={2}", exFilter, emFilter, wellData.MeasurementNumber);
            m_dataArray.Add(key, wellData);
        }

        public override MeasurementWellData NewWellData()
        {
            return new OptimalRatioLabelWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(Guid uid)
        {
            return new OptimalRatioLabelWellData(uid);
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

        #region Optimal RatioLabel settings

        /// <summary>
        /// Counts labels across the whole tree. An action whose exact type is
        /// FluorescenceRatioReadingAction adds its label count, a container is searched
        /// recursively, and anything else adds nothing. A subclass of the reading action fails the
        /// exact type test and is counted only if it is also a container.
        /// </summary>
        public int CountRatioLabels(IList actionList)
        {
            int count = 0;
            foreach (Action action in actionList)
            {
                ISubActionable container = action as ISubActionable;
                if (action.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    FluorescenceRatioReadingAction fluoReadingAction = action as FluorescenceRatioReadingAction;
                    count += fluoReadingAction.Labels.Count;
                }
                else if (container != null)
                {
                    count += CountRatioLabels(container.Actions);
                }
            }
            return count;
        }

        /// <summary>
        /// Optimises each label of one reading action at the plate home position and returns the
        /// label needing the lowest gain, with ties broken by the higher reference value. When a
        /// comparison label is given, a label here must beat that label's gain to be returned; if
        /// none does, the result is null.
        /// </summary>
        public FluorescenceRatioLabel RunOptimalRatioLabelMeasurement(IRunState oState, FluorescenceRatioReadingAction readingAction, FluorescenceRatioLabel maxValueCompareLabel)
        {
            IMovementReader mReader = oState.Reader.Movement;
            mReader.MoveToLogicalPosition("MTP", "HOME");
            int x = mReader.GetAbsolute("MTP", "X");
            int y = mReader.GetAbsolute("MTP", "Y");
            int wellNr = -1;
            int wellColumn = -1;
            GridPosition firstPos = new GridPosition(x, y, wellNr, wellColumn, "MTP.HOME");
            IPosition positionReader = oState.Reader.Position;
            NumRange rZRange = positionReader.GetPositionRange("FIL", "Z");
            // Scans start from the top of the FIL Z range; the search keeps Z at least at the
            // range minimum.
            m_iZPosition = rZRange.Max;

            FluorescenceRatioLabel retValue = null;
            // The tie-break starts from the reference value the previous search left behind, not
            // from the comparison label's own value.
            int maxReferenceValue = this.ReferenceValue;
            // With no comparison label, Int32.MaxValue lets the first searched label win.
            int minGain = (maxValueCompareLabel != null) ? maxValueCompareLabel.Gain.Gain : Int32.MaxValue;

            foreach (FluorescenceRatioLabel label in readingAction)
            {
                ActivityNotification activityNotificationRatioLabelOptimizingBegin = new ActivityNotification(oState.RunGuid);
                activityNotificationRatioLabelOptimizingBegin.ID = label.ID;
                activityNotificationRatioLabelOptimizingBegin.TimeStamp = DateTime.Now;
                activityNotificationRatioLabelOptimizingBegin.ActivityDictionary.Add("RatioLabelOptimizing_Start", "");
                McsManager.GetMcs().SendMessage(activityNotificationRatioLabelOptimizingBegin);

                // Runs the gain search, which leaves its result in CurrentGain and ReferenceValue.
                RunOptimalRatioLabelMeasurementOverGridPosition(oState, firstPos, readingAction, label);
                // Example: with a best gain of 80 so far, a label ending at gain 70 replaces it. A
                // label ending at 80 replaces it only with a higher reference value.
                if (this.CurrentGain < minGain || (this.CurrentGain == minGain && this.ReferenceValue > maxReferenceValue))
                {
                    maxReferenceValue = this.ReferenceValue;
                    minGain = this.CurrentGain;
                    retValue = label;
                    // The next label's search starts from the best gain so far.
                    this.StartGain = this.CurrentGain;
                }

                string msg = string.Format("Measured Value for label={0} and gain={1}: ReferenceValue={2}", label.ID, this.CurrentGain, this.ReferenceValue);
                Logging.Info(msg);

                ActivityNotification activityNotificationRatioLabelOptimizingEnd = new ActivityNotification(oState.RunGuid);
                activityNotificationRatioLabelOptimizingEnd.ID = label.ID;
                activityNotificationRatioLabelOptimizingEnd.TimeStamp = DateTime.Now;
                activityNotificationRatioLabelOptimizingEnd.ActivityDictionary.Add("RatioLabelOptimizing_End", "");
                McsManager.GetMcs().SendMessage(activityNotificationRatioLabelOptimizingEnd);
            }
            return retValue;
        }



        /// <summary>
        /// Walks the tree in order. It passes the best label so far into each reading action or
        /// nested container and takes back whatever that call returns.
        /// </summary>
        public FluorescenceRatioLabel RunOptimalRatioLabelMeasurement(IRunState oState, IList actionList, FluorescenceRatioLabel maxValueCompareLabel)
        {
            FluorescenceRatioLabel retValue = maxValueCompareLabel;
            foreach (Action action in actionList)
            {
                ISubActionable container = action as ISubActionable;
                if (action.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    FluorescenceRatioReadingAction fluoReadingAction = action as FluorescenceRatioReadingAction;
                    retValue = RunOptimalRatioLabelMeasurement(oState, fluoReadingAction, retValue);
                }
                else if (container != null)
                {
                    retValue = RunOptimalRatioLabelMeasurement(oState, container.Actions, retValue);
                }
            }
            return retValue;
        }

        public FluorescenceRatioLabel RunOptimalRatioLabelMeasurement(IRunState oState, IList actionList)
        {
            return RunOptimalRatioLabelMeasurement(oState, actionList, null);
        }

        protected void RunOptimalRatioLabelMeasurementOverGridPosition(IRunState oState, GridPosition pos, FluorescenceRatioReadingAction action, FluorescenceRatioLabel label)
        {
            RunOptimalRatioLabelActionListOverGridPosition(oState, pos, action, label);
        }

        protected void RunOptimalRatioLabelActionListOverGridPosition(IRunState oState, GridPosition pos, FluorescenceRatioReadingAction readingAction, FluorescenceRatioLabel label)
        {
            // Only the exact FluorescenceRatioReadingAction type is accepted; subclasses are
            // rejected.
            if (readingAction.GetType() != typeof(FluorescenceRatioReadingAction))
            {
                throw MeasurementException.ParameterOutOfRange("readingAction");
            }
            ScanForOptimalRatioLabelOverGridPosition(oState, pos, readingAction, label);
        }

        /// <summary>
        /// Scales the gain by a power of destValue/currValue, caps the factor at 100, and
        /// truncates. Example: gain 60, value 8000, target 48000 gives a ratio of 6, a factor of
        /// about 1.30, and a result of 78. A value of 0 gives an infinite ratio, so the factor hits
        /// the cap and the gain grows a hundredfold before the caller clamps it.
        /// </summary>
        protected virtual int CalculateOptimalGain(int currentGain, int currValue, int destValue)
        {
            double approxFactor = Math.Pow((double) destValue / currValue, 0.14705882352941177);
            approxFactor = Math.Min(approxFactor, 100);
            return (int)(currentGain * approxFactor);
        }

        /// <summary>
        /// Returns the m_dataArray entry with the highest mean reference count and writes its mean,
        /// min and max through the ref parameters. An entry must beat the running mean, which
        /// starts at 0. So with no entries, or no positive mean, it returns null and leaves min and
        /// max at their start values. An entry without reference counts throws.
        /// </summary>
        protected virtual OptimalRatioLabelWellData GetScanData(ref double dataMean, ref double dataMin, ref double dataMax)
        {
            dataMean = 0;
            dataMin = double.MaxValue;
            dataMax = double.MinValue;
            OptimalRatioLabelWellData retValue = null;
            foreach (KeyValuePair<string, OptimalRatioLabelWellData> valuePair in m_dataArray)
            {
                OptimalRatioLabelWellData wellData = valuePair.Value;
                object value;
                if (!wellData.DataDictionary.TryGetValue("SCAN.SIGNAL.REF.COUNTS", out value))
                {
                    throw MeasurementException.MissingMeasurementResult("SCAN.SIGNAL.REF.COUNTS");
                }

                int[] dataArray = (int[])value;
                double[] doubleDataArray = Statistic.ToDouble(dataArray);
                double mean = Statistic.Mean(doubleDataArray);
                double max = Statistic.Max(doubleDataArray);
                double min = Statistic.Min(doubleDataArray);

                if (mean > dataMean)
                {
                    dataMean = mean;
                    dataMin = min;
                    dataMax = max;
                    retValue = valuePair.Value;
                }
            }
            return retValue;
        }
        /// <summary>
        /// Turns a filter wavelength range into a scan range in steps of 100, using the whole span
        /// as one step when the span is under 100. The end is cut back to the last full step: 400
        /// to 750 gives 400 to 700, and 400 to 450 gives one step of 50. Excitation takes
        /// precedence. A label scanning neither keeps the settings already sent.
        /// </summary>
        protected virtual void OptimizeScanWavelengths(IRunState oState, FluorescenceRatioLabel label)
        {
            if (label.IsExScan)
            {
                NumRange exWavelengthRange = new NumRange(label.ExFilter.Wavelength);
                int scanStepWidth = 100;
                if (exWavelengthRange.Min + scanStepWidth > exWavelengthRange.Max)
                {
                    scanStepWidth = exWavelengthRange.Max - exWavelengthRange.Min;
                }
                NumRange exRange = new NumRange(exWavelengthRange.Min, exWavelengthRange.Min + scanStepWidth * ((exWavelengthRange.Max - exWavelengthRange.Min) / scanStepWidth), scanStepWidth);
                IExcitation excitationReader = oState.Reader.Excitation;
                excitationReader.SetMeasurementExcitation(0, exRange, Convert.ToInt32(label.ExFilter.Bandwidth), Convert.ToInt32(label.ExFilter.Attenuation), label.ExFilter.Usage);
            }
            else if (label.IsEmScan)
            {
                NumRange emWavelengthRange = new NumRange(label.EmFilter.Wavelength);
                int scanStepWidth = 100;
                if (emWavelengthRange.Min + scanStepWidth > emWavelengthRange.Max)
                {
                    scanStepWidth = emWavelengthRange.Max - emWavelengthRange.Min;
                }
                NumRange emRange = new NumRange(emWavelengthRange.Min, emWavelengthRange.Min + scanStepWidth * ((emWavelengthRange.Max - emWavelengthRange.Min) / scanStepWidth), scanStepWidth);
                IEmission emissionReader = oState.Reader.Emission;
                emissionReader.SetMeasurementEmission(0, emRange, Convert.ToInt32(label.EmFilter.Bandwidth), Convert.ToInt32(label.EmFilter.Attenuation), label.EmFilter.Usage);
            }
        }

        /// <summary>
        /// Gain search for one label at one position, narrowing a bracket that starts at
        /// m_minGain..m_maxGain. A saturated brightest mean lowers the ceiling and halves the gain.
        /// A low mean, when the kept reference value is also below the minimum, raises the floor
        /// and extrapolates toward the target. Any other mean is accepted as the reference value
        /// and returned. If the next gain, after clamping to the bracket, equals the current one,
        /// the loop stops and the previous reference value is returned unchanged.
        /// </summary>
        protected virtual int ScanForOptimalRatioLabelOverGridPosition(IRunState oState, GridPosition pos, FluorescenceRatioReadingAction readingAction, FluorescenceRatioLabel label)
        {
            PrepareGlobalSettings(oState);
            IMeasurement measurementReader = oState.Reader.Measurement;
            IPosition positionReader = oState.Reader.Position;
            IRefGain refGainReader = oState.Reader.RefGain;
            NumRange rZRange = positionReader.GetPositionRange("FIL", "Z");
            string msg;
            int zPos = Math.Max(ZPosition, rZRange.Min);
            int minGain = m_minGain;
            int maxGain = m_maxGain;
            // Every search restarts from m_startGain, which the caller may have moved to the best
            // gain so far.
            m_currentGain = m_startGain;

            measurementReader.SetNumberOfLabels(1);

            // Works on a copy, so the label passed in keeps its own reads, Z, delay and gain
            // settings.
            FluorescenceRatioLabel scanLabel = (FluorescenceRatioLabel)label.Clone();
            scanLabel.Settings.Number = m_numberOfReads;
            if (scanLabel.ZPosition != null)
            {
                scanLabel.ZPosition.Mode = ZPositionMode.Absolute;
                scanLabel.ZPosition.ZPosition = zPos;
            }
            scanLabel.Timing.ReadDelay = 0;
            scanLabel.Gain.Mode = GainMode.Manual;
            scanLabel.Gain.Gain = m_currentGain;

            FluorescenceRatioReadingAction.SendPrepareParameters(oState, scanLabel);
            FluorescenceRatioReadingAction.SendMeasurementParameters(oState, 0, scanLabel);
            OptimizeScanWavelengths(oState, label);

            bool hasFixedGainAlready = false;
            // Drops placeholders left from an earlier scan before the first one is queued.
            ClearWellDataQueue();
            measurementReader.Prepare("NOREF", this);
            int nrOfScans = 0;
            while (true)
            {
                if (Logging.Log.IsInfoEnabled)
                {
                    msg = string.Format("SCAN with gain={0} ({1}<={2}<={3}) ", m_currentGain, minGain, m_currentGain, maxGain);
                    Logging.Info(msg);
                }
                refGainReader.SetReferenceGain("VALUE", m_currentGain);
                ScanOverGridPosition(oState, pos, readingAction, label);
                nrOfScans++;

                double dataMean = 0;
                double dataMax = double.MinValue;
                double dataMin = double.MaxValue;
                OptimalRatioLabelWellData wellData = GetScanData(ref dataMean, ref dataMin, ref dataMax);

                // Drops any placeholders that received no data before the next scan.
                ClearWellDataQueue();
                int lastGain = 0;

                // Example: at gain 60 with a mean of 65535, the ceiling becomes 59 and the next
                // gain is max(m_minGain, 30) = 30.
                if (dataMean >= m_maxValue)
                {
                    maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                    lastGain = Math.Max(m_minGain, m_currentGain / 2);
                }
                else if (dataMean <= m_minValue && ReferenceValue < this.MinMeasValue)
                {
                    // Example: at gain 255 with a low mean, the floor becomes LimitGain(256, 0,
                    // 255) = 255. The next gain then clamps to 255, equals the current gain, and
                    // the loop stops.
                    minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                    lastGain = CalculateOptimalGain(m_currentGain, (int)dataMean, m_destValue);
                }
                else
                {
                    m_referenceValue = (int)dataMean;
                    return (m_referenceValue);
                }

                lastGain = LimitGain(lastGain, minGain, maxGain);
                // Moving up or down excludes the gain just scanned from the bracket, so the
                // bracket shrinks every round.
                if (lastGain > m_currentGain)
                {
                    minGain = LimitGain(m_currentGain + 1, m_minGainLimit, m_maxGainLimit);
                }
                else if (lastGain < m_currentGain)
                {
                    maxGain = LimitGain(m_currentGain - 1, m_minGainLimit, m_maxGainLimit);
                }

                if (lastGain == m_currentGain)
                {
                    break;
                }

                m_currentGain = lastGain;
                // Reached only when the loop continues. The first time the brightest mean is at
                // least the minimum with no count at the maximum, it logs the peak. If no label
                // was given, it also sets excitation and emission from that result's wavelengths
                // and label.
                if (dataMean >= this.MinMeasValue)
                {
                    if (dataMax < m_maxValue)
                    {
                        if (!hasFixedGainAlready)
                        {
                            if (label == null)
                            {
                                label = readingAction[wellData.Label - 1] as FluorescenceRatioLabel;
                                IExcitation excitationReader = oState.Reader.Excitation;
                                IEmission emissionReader = oState.Reader.Emission;
                                excitationReader.SetMeasurementExcitation(0, wellData.ExWavelength, Convert.ToInt32(label.ExFilter.Bandwidth), Convert.ToInt32(label.ExFilter.Attenuation), label.ExFilter.Usage);
                                emissionReader.SetMeasurementEmission(0, wellData.EmWavelength, Convert.ToInt32(label.EmFilter.Bandwidth), Convert.ToInt32(label.EmFilter.Attenuation), label.EmFilter.Usage);
                            }
                            msg = string.Format("Fix the gain now on the peak EX={0} / EM={1} on Position={2}", wellData.ExWavelength, wellData.EmWavelength, wellData.GridPos.GridPosName);
                            Logging.Info(msg);
                            hasFixedGainAlready = true;
                        }
                    }
                }
            }
            msg = string.Format("Optimal RatioLabel calculated after {0} scans with gain={1}", nrOfScans, m_currentGain);
            Logging.Info(msg);
            return m_referenceValue;
        }

        /// <summary>
        /// Runs one scan at one position. It clears the previous results, queues one single-read
        /// placeholder per label wavelength numbered from 1, then scans a one-position path with
        /// this object as handler, so HandleScanData fills the placeholders.
        /// </summary>
        private void ScanOverGridPosition(IRunState oState, GridPosition pos, FluorescenceRatioReadingAction reading, FluorescenceRatioLabel label)
        {
            m_dataArray.Clear();

            int dataIndex = 0;
            for (int j = 0; j < label.NumberOfWavelengths; j++)
            {
                Dictionary<string, object> dicConstants = new Dictionary<string, object>();
                dicConstants.Add("SCAN.SINGLEREAD", true);
                Dictionary<string, object> dicVars = new Dictionary<string, object>();
                EnqueueWellData(oState, reading, "", "PREPARE", 0, 0, ++dataIndex, oState.Cycles.ToString(), dicConstants, dicVars);
            }
            GridPathItem pathItem = new GridPathItem();
            pathItem.AddGridPosition(pos);
            new FluorescenceRatioReadingAction().ScanXSingleRatioReading(oState, pathItem, this, Logging);
        }
        #endregion
        #endregion
    }
}
