/*
 * Runs a fluorescence polarization G-factor calibration. It scans reference wells and then
 * optional blank wells over plate ranges and sends each well's reading to the message service. It
 * averages the PAR and PERP readings per data name and computes the G-factor from those means.
 * RunGFactorMeasurement walks the action tree, calls RunMeasurementOverRange, which prepares the
 * reader and calls ScanOverRange. ScanOverRange then calls ScanOverGridPosition, which queues one
 * well-data object per label before each scan command. The reader posts results back through
 * HandleScanData, which dequeues those objects in the same order. ScanOverRange ends by compacting
 * the results into m_GFactorResults, which CalculateGFactor reads.
 */
namespace Garlario.At.Measurement.Server.Actions
{
    using log4net;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Forms;
    using System.Diagnostics;
    using Garlario.At.Common;
    using Garlario.At.Common.MathLib.Statistic;
    using Garlario.At.Common.Results;
    using Garlario.At.Communication.Common;
    using Garlario.At.DocumentManagement;
    using Garlario.At.DocumentManagement.Reader;
    using Garlario.At.Measurement.Common;
    using Garlario.At.Measurement.Grid;
    using Garlario.At.Measurement.Server.Actions.Data;
    using Garlario.At.Instrument.Common;
    using Garlario.At.Instrument.Common.Reader;
    
    /// <summary>
    /// Acts as both the measurement driver and the data handler passed to the reader's Prepare
    /// call. Its queued well data, m_dataArray and m_GFactorResults therefore link the scan loop to
    /// the incoming data callbacks.
    /// </summary>
    internal class FluorescencePolarizationGFactorMeasurement : MeasurementCommon, IHandleMeasurementData 
    { 
        /// <summary>
        /// Plate ranges of the reference wells, scanned first under the data name
        /// GFACTOR.REFERENCE.
        /// </summary>
        private FluoPolReferences m_oReferences;
        /// <summary>
        /// Plate ranges of the blank wells, scanned under GFACTOR.BLANK; when this holds no ranges,
        /// blank means count as zero in CalculateGFactor.
        /// </summary>
        private FluoPolBlanks m_oBlanks;
        /// <summary>
        /// Integer polarization value, divided by 1000 in CalculateGFactor to give the fraction
        /// used in the formula.
        /// </summary>
        private int m_iPolarizationValue;
        /// <summary>
        /// Reading whose labels drive the scans and are indexed by label number in the data
        /// handlers; RunMeasurementOverRange replaces it with the reading it finds in the action
        /// list.
        /// </summary>
        private FluorescenceRatioReadingAction m_oRatioReading;
        /// <summary>
        /// When set, RunMeasurementOverRange uses only this reading and stops searching a list
        /// level at any other ratio reading.
        /// </summary>
        private FluorescenceRatioReadingAction m_oPreferredRatioReading;

        /// <summary>
        /// Loop counter added to each well's LabelId as (value - 1), so loop 1 leaves LabelId
        /// unchanged and loop 3 adds 2.
        /// </summary>
        private int m_iRangeMeasurementLoop;

        protected double m_dGFactor;
        /// <summary>
        /// Contains all calculated results for later evaluation, when we don’t longer handle data differently.
        /// </summary>
        protected readonly Dictionary<string, double> m_GFactorResults = new Dictionary<string, double>();
        /// <summary>
        /// Contains the data calculated through a Gfactor Measurement
        /// </summary>
        protected Dictionary<string, GFactorCalibrationWellData> m_dataArray = new Dictionary<string, GFactorCalibrationWellData>();
        /// <summary>
        /// Contains all natively measured wells to provide them for subsequent use after measurement. The key is grid position name and the value is the data name
        /// </summary>
        protected readonly WellObjectDictionary m_MeasuredWells = new WellObjectDictionary();
        /// <summary>
        /// Contains the well data of all natively measured wells. The key is made of well identifier, data name and label
        /// </summary>
        protected readonly Dictionary<string, GFactorCalibrationWellData> m_MeasuredWellData = new Dictionary<string, GFactorCalibrationWellData>();

        /// <summary>
        /// Read-point layout for multiple reads per well, built once by PrepareMultipleReadsPerWell
        /// and reused for every later position.
        /// </summary>
        private GridPathItemList m_multipleGridPathItems;
        /// <summary>
        /// Count of read positions in m_multipleGridPathItems, set together with that list.
        /// </summary>
        private int m_iGridPathPositions = 0;
        /// <summary>
        /// Chooses between the single-read and the multiple-read branch of ScanOverGridPosition;
        /// refreshed for each reading before its scan.
        /// </summary>
        private bool m_bIsMultiplReadPerWell = false;

        #region public interface
        /// <summary>
        /// The reading argument is cast directly, so a reading of another type throws
        /// InvalidCastException here. The name given to the base class identifies this measurement.
        /// </summary>
        public FluorescencePolarizationGFactorMeasurement(MeasurementFluoPol oScriptBase, RatioReadingActionBase oRatioReading
            , FluoPolReferences oReferences, FluoPolBlanks oBlanks, int iPolarizationValue)
            : base("FLUORESCENCE POLARIZATION GFACTOR")
        {
            base.ScriptBase = oScriptBase;
            this.m_oRatioReading = (FluorescenceRatioReadingAction)oRatioReading;
            this.m_oReferences = oReferences;
            this.m_oBlanks = oBlanks;
            this.m_iPolarizationValue = iPolarizationValue;
        }
        #endregion

        #region access member section
        private MeasurementFluoPol ScriptBase
        {
            get { return this.m_oScriptBase as MeasurementFluoPol; }
        }
        
        /// <summary>
        /// Set by the caller before scanning; both scan data handlers offset LabelId by this value
        /// minus one.
        /// </summary>
        public int MeasurementLabelLoop
        {
            get { return this.m_iRangeMeasurementLoop; }
            set { this.m_iRangeMeasurementLoop = value; }
        }

        /// <summary>
        /// Holds the last value computed by CalculateGFactor; it stays 0.0 until a calculation
        /// succeeds.
        /// </summary>
        public double GFactor
        {
            get { return this.m_dGFactor; }
        }
        /// <summary>
        /// Mean of the per-well PAR means over the reference wells; throws through GetValue when no
        /// reference PAR scans were compacted.
        /// </summary>
        public double GFactorReferenceParMean
        {
            get { return this.GetValue("GFACTOR.REFERENCE.PAR.MEAN"); }
        }
        public double GFactorReferencePerpMean
        {
            get { return this.GetValue("GFACTOR.REFERENCE.PERP.MEAN"); }
        }
        public double GFactorBlankParMean
        {
            get { return this.GetValue("GFACTOR.BLANK.PAR.MEAN"); }
        }
        public double GFactorBlankPerpMean
        {
            get { return this.GetValue("GFACTOR.BLANK.PERP.MEAN"); }
        }

        public bool HasGFactorReferenceParMean
        {
            get { return this.HasValue("GFACTOR.REFERENCE.PAR.MEAN"); }
        }
        public bool HasGFactorReferencePerpMean
        {
            get { return this.HasValue("GFACTOR.REFERENCE.PERP.MEAN"); }
        }
        public bool HasGFactorBlankParMean
        {
            get { return this.HasValue("GFACTOR.BLANK.PAR.MEAN"); }
        }
        public bool HasGFactorBlankPerpMean
        {
            get { return this.HasValue("GFACTOR.BLANK.PERP.MEAN"); }
        }

        /// <summary>
        /// Looks the name up in m_GFactorResults. Names are built as data name, alignment and
        /// statistic, e.g. GFACTOR.BLANK.PERP.MAX. A name that is absent throws, so callers that
        /// may run before compaction check HasValue first.
        /// </summary>
        public double GetValue(String valueName)
        {
            double dValue;

            if (!m_GFactorResults.TryGetValue(valueName, out dValue))
            {
                throw MeasurementException.MissingMeasurementResult(valueName);
            }

            return dValue;
        }

        public bool HasValue(String valueName)
        {
            return m_GFactorResults.ContainsKey(valueName);
        }

        /// <summary>
        /// Maps each measured grid position name to the data name it was first scanned under;
        /// RunGFactorMeasurement clears it before a calibration.
        /// </summary>
        public WellObjectDictionary MeasuredWells
        {
            get { return m_MeasuredWells; }
        }

        /// <summary>
        /// Keyed by well identifier, data name and label; SendWellData adds every posted reading
        /// here.
        /// </summary>
        public Dictionary<string, GFactorCalibrationWellData> MeasuredWellData
        {
            get { return m_MeasuredWellData; }
        }

        public FluorescenceRatioReadingAction PreferredRatioReading
        {
            get { return this.m_oPreferredRatioReading; }
            set { this.m_oPreferredRatioReading = value; }
        }
        #endregion access member section

        #region Protected Overrides from Base 

        /// <summary>
        /// Prepare-phase data is ignored; G-factor results come only from scan data.
        /// </summary>
        public override void HandlePrepareData(object data)
        {
            //do nothing
        }

        /// <summary>
        /// Any call throws, so this measurement cannot take part in the prepare-data queue cleanup.
        /// </summary>
        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescencePolarizationGFactor.");
        }

        /// <summary>
        /// Handles data.
        /// </summary>
        /// <param name="data">Data to be handled.</param>
        public override void HandleScanData(object data)
        {
            // Unlike a null argument, a non-dictionary object is not caught here; it yields a null
            // dataArray below.
            if (data == null) return;

            Dictionary<string, object> dataArray = data as Dictionary<string, object>;
            GFactorCalibrationWellData actScanData = DequeueWellData() as GFactorCalibrationWellData;

            bool bValidOneLabel = false;
            object oValue;
            int nLabel;
            bool bValidMeasurement = true;

            // The one-label flag decides whether one reader result stands for one label or for
            // both polarization labels.
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.ONELABELFP", out oValue)) { bValidOneLabel = (bool)oValue; }
            // Single-label data: one result matches one queued well-data object, and its label
            // number comes from the header.
            if (bValidOneLabel == false)
            {
                //no onelabel so just one call
                bValidMeasurement = this.HandleGFactorScanData(dataArray, actScanData, out nLabel);
                this.SendWellData(dataArray, actScanData, nLabel, bValidMeasurement);
            }
            else
            {
                //there are two labels so two calls needed for every well in gfactor calibration
                bValidMeasurement = this.HandleGFactorScanDataOneLabel(dataArray, actScanData, out nLabel);
                // One-label data: the reader returns both labels in one result. Because
                // ScanOverGridPosition queued one object per label, a second object is dequeued
                // here for label 2.
                this.SendWellData(dataArray, actScanData, nLabel, bValidMeasurement);

                // prepare second call
                Dictionary<string, object> dataArray2 = new Dictionary<string, object>(dataArray);
                GFactorCalibrationWellData actScanData2 = DequeueWellData() as GFactorCalibrationWellData;
                dataArray2["FLUO.SCAN.HEADER.LABEL"] = 2;

                bValidMeasurement = this.HandleGFactorScanDataOneLabel(dataArray2, actScanData2, out nLabel);
                this.SendWellData(dataArray2, actScanData2, nLabel, bValidMeasurement);
            }
        }

        /// <summary>
        /// Finalizes the scanned well data
        /// </summary>
        /// <param name="dataArray">The data array</param>
        /// <param name="oWellData">The well data</param>
        /// <param name="nLabel">The label number</param>
        /// <param name="bValidMeasurement">Status of measurement data</param>
        private void SendWellData(Dictionary<string, object> dataArray,
            GFactorCalibrationWellData oWellData,
            int nLabel,
            bool bValidMeasurement)
        {
            // Sends the reading, then records it for later use. The invalid-data exception is
            // raised only after both steps, so invalid readings are still posted and kept in
            // MeasuredWellData.
            if (this.Logging.Log.IsDebugEnabled)
            {
                string sWellData = string.Format("MCS Posting GFactor Scan Well Data for: {0}\n", oWellData.WellIdentifier);
                this.Logging.Debug(sWellData);
            }

            // serialize data
            string sSendData = oWellData.GetXml();

            // deserialize to post the current measurement as WellData
            WellData oSendData = WellData.ParseXml(sSendData);
            McsManager.GetMcs().SendMessage(oSendData);

            // Stores the label number under this key in the scan dictionary, adding it or
            // overwriting an earlier value.
            string sKeyItem = "FLUO.SCAN.HEADER.FPPRECALC";
            if (!dataArray.ContainsKey(sKeyItem))
            {
                dataArray.Add(sKeyItem, nLabel);
            }
            else
            {
                dataArray[sKeyItem] = nLabel;
            }

            // Keep the scan instrument data with the well data
            oWellData.DataDictionary.Add("SCAN.GFACTOR.INSTRUMENT.DATA", dataArray);

            // row identifier
            string sRowCol = string.Format("{0}:{1}:{2}", oWellData.WellIdentifier, oWellData.DataName, nLabel);

            // save well data for later cleanup
            this.MeasuredWellData.Add(sRowCol, oWellData);

            if (bValidMeasurement == false)
            {
                throw MeasurementException.InvalidGFactorScanData(sSendData);
            }
        }

        /// <summary>
        /// Fills the well data from a standard fluorescence scan and logs the signal statistics. It
        /// registers the well data in m_dataArray under an alignment-prefixed key that
        /// GetCompactedScanData later filters by PAR or PERP. It returns false when the shared
        /// handler or the validation entry reports invalid data. A missing label, filter or signal
        /// entry throws.
        /// </summary>
        private bool HandleGFactorScanData(Dictionary<string, object> dataArray, GFactorCalibrationWellData oWellData, out int nLabel)
        {
            bool bValidMeasurement = FluorescenceMeasurementAction.HandleFluorescenceScanData(dataArray, oWellData, this.Logging);
            // Applied after the shared handler has filled LabelId, so the loop offset comes on top
            // of the reader's label.
            oWellData.LabelId += (m_iRangeMeasurementLoop-1);
        
            // validation of whole measurement
            object oValue;
            string sValidation;
            // A missing validation entry leaves the result unchanged; any present value other than
            // exactly VALID marks the measurement invalid.
            if (dataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION", out oValue))
            {
                sValidation = (string)oValue;
                if (sValidation.CompareTo("VALID") != 0)
                {
                    bValidMeasurement = false;
                }
            }

            // The header label is one-based; it is used as nLabel - 1 to index the reading's
            // labels below.
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.LABEL", out oValue))
            {
                nLabel = (int)oValue;
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.LABEL");
            }

            int ex;
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.EXFILTER", out oValue))
            {
                ex = (int)oValue;
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EXFILTER");
            }

            int em;
            if (dataArray.TryGetValue("FLUO.SCAN.HEADER.EMFILTER", out oValue))
            {
                em = (int)oValue;
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EMFILTER");
            }


            // Add data value
            if (dataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE", out oValue))
            {
                // With as, a signal value that is not an int array gives null, and the statistics
                // below would then fail.
                int[] intValue = oValue as int[];

                FluorescenceRatioLabel oLabel = (FluorescenceRatioLabel)m_oRatioReading[nLabel - 1];
                // Alignment comes from the configured label's filter usages, not from the header
                // filters, e.g. PAR, well W, label 1, ex 2, em 3 gives PAR.W.1=(Ex=2/Em=3). Add
                // throws if the same key is already present since the last clear in ScanOverRange.
                string sKey = string.Format("{0}.{1}.{2}=(Ex={3}/Em={4})", GetAlignment(oLabel.ExFilter.Usage, oLabel.EmFilter.Usage), oWellData.WellIdentifier, nLabel, ex, em);
                m_dataArray.Add(sKey, oWellData);
                
                string sType = (string) oWellData.DataDictionary["SCAN.HEADER.TYPE"];
                string sInfoDump = String.Format("{0} Scan Signal Measurement Counts for {1}", sType, oWellData.WellIdentifier);
                double[] values = Statistic.ToDouble(intValue);
                double dMin = Statistic.Min(values);
                double dMax = Statistic.Max(values);
                double dMean = Statistic.Mean(values);
                double dStd = Statistic.Std(values);
                Logging.InfoDump(sInfoDump, intValue, 0, intValue.Length, DumpType.HEX, 12);
                String sInfo = "GFactor Scan Signal Value Min={0}  Max={1}  Mean={2}  Std={3}";
                string sLogInfo = String.Format(sInfo, dMin, dMax, dMean, dStd);
                Logging.Info(sLogInfo);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.VALUE");
            }
            return bValidMeasurement;
        }


        /// <summary>
        /// Same role as HandleGFactorScanData for readers that deliver both polarization labels in
        /// one result. Header parsing, signal extraction, calibration, value calculation and
        /// validation are handed to a helper object. Its steps run in that order because the signal
        /// step needs the label read from the header.
        /// </summary>
        private bool HandleGFactorScanDataOneLabel(Dictionary<string, object> dataArray, GFactorCalibrationWellData oWellData, out int nLabel)
        {
            int[] scanSignalData = null;
            int[] calibSignalData = null;
            int[] additionalSignalData;

            int label = -1;
            int ex = -1;
            int em = -1;
            string sAlignment = "";

            bool measurementValid = false;
            object oValue;

            // The helper receives the well data, scan dictionary, logger and loop counter, and
            // fills the well data's dictionary through its steps.
            HandleFPGFactorScanDataOneLabel newHanndleOneLabelFPGScanData = new HandleFPGFactorScanDataOneLabel(oWellData, dataArray, Logging, m_iRangeMeasurementLoop);

            newHanndleOneLabelFPGScanData.HandleFPScanDataHeader(out label, out ex, out em, out sAlignment);
            newHanndleOneLabelFPGScanData.HandleFPScanSignalData(label, out scanSignalData, out calibSignalData, out additionalSignalData);
            newHanndleOneLabelFPGScanData.HandleFPScanCalibration();
            newHanndleOneLabelFPGScanData.HandleFPScanDataValue();
            measurementValid = newHanndleOneLabelFPGScanData.HandleScanDataValidation();

            // The helper's label is zero-based, so header label 0 becomes nLabel 1 and indexes
            // m_oRatioReading[0] below.
            nLabel = label + 1;

            oWellData.LabelId += (m_iRangeMeasurementLoop - 1);

            // Add data value
            if (oWellData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE", out oValue))
            {
                FluorescenceRatioLabel oLabel = (FluorescenceRatioLabel)m_oRatioReading[nLabel - 1];

                // The alignment string comes from the helper's header parsing, not from
                // GetAlignment.
                string sKey = string.Format("{0}.{1}.{2}=(Ex={3}/Em={4})", sAlignment, oWellData.WellIdentifier, nLabel, ex, em);

                int[] intValue = oValue as int[];
                m_dataArray.Add(sKey, oWellData);

                string sType = (string)oWellData.DataDictionary["SCAN.HEADER.TYPE"];
                string sInfoDump = String.Format("{0} Scan Signal Measurement Counts for {1}", sType, oWellData.WellIdentifier);
                double[] values = Statistic.ToDouble(intValue);
                double dMin = Statistic.Min(values);
                double dMax = Statistic.Max(values);
                double dMean = Statistic.Mean(values);
                double dStd = Statistic.Std(values);
                // Statistics are computed from the stored value, while the hex dump shows the raw
                // scan signal array returned by the helper.
                Logging.InfoDump(sInfoDump, scanSignalData, 0, scanSignalData.Length, DumpType.HEX, 12);
                String sInfo = "GFactor Scan Signal Value Min={0}  Max={1}  Mean={2}  Std={3}";
                string sLogInfo = String.Format(sInfo, dMin, dMax, dMean, dStd);
                Logging.Info(sLogInfo);
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.SIGNAL.VALUE");
            }

            // Returns the negation of the helper's validation result; SendWellData takes the
            // returned value as its validity flag.
            return !measurementValid;
        }
    
        /// <summary>
        /// Ordinal string equality: matching excitation and emission usage means parallel, anything
        /// else, including one null side, means perpendicular.
        /// </summary>
        protected string GetAlignment(string sExUsage, string sEmUsage)
        {
            if (sExUsage == sEmUsage)
            {
                return "PAR";
            }
            else
            {
                return "PERP";
            }
        }

        /// <summary>
        /// Create a new MeasurementWellData object
        /// </summary>
        /// <returns></returns>
        public override MeasurementWellData NewWellData()
        {
            return new GFactorCalibrationWellData(this.MCSGuid);
        }
        
        public override MeasurementWellData NewWellData(Guid uid)
        {
            return new GFactorCalibrationWellData(uid);
        }

        /// <summary>
        /// No global, mode or run preparation is needed here; RunMeasurementOverRange sets up the
        /// reader itself before each range.
        /// </summary>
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
            // Well exclusion is currently not possible for GFactor measurement.
            // The resultdata would be out of sync if we just would exclude one the wells
            if (oState.ExcludedWells.Count > 0)
            {
                return false;
            }

        // now general version is allowed
        return true;
        }

        /// <summary>
        /// Searches the action tree depth first for a WellwiseAction of exactly that type. For it,
        /// the method sends a start notification, scans all reference ranges and then all blank
        /// ranges, and, once all needed means exist, computes and reports the G-factor, optionally
        /// saves it and returns. If the means are incomplete, the search goes on with the next
        /// action. Other sub-actionable actions are searched recursively, and each recursive call
        /// clears MeasuredWells again.
        /// </summary>
        public void RunGFactorMeasurement(IRunState oState, GFactorMode gfactorMode, IList actionList, FluorescencePolarizationGFactorMeasurement.SavingOption option)
        {
            ISubActionable oSubActionable;
            switch (gfactorMode)
            {
                case GFactorMode.GFACTOR_SEPARATED:
                case GFactorMode.GFACTOR_MIXED:
                    {
                        // Cleared so MeasuredWells reflects only the wells of this calibration
                        // run.
                        m_MeasuredWells.Clear();

                        double gf = 0.0;

                        foreach (Action action in actionList)
                        {
                            oSubActionable = action as ISubActionable;
                            // Exact type comparison, so a subclass of WellwiseAction is handled
                            // only through the ISubActionable branch.
                            if (action.GetType() == typeof(WellwiseAction))
                            {
                                //notify start
                                ActivityNotification oActivityNotification = new ActivityNotification(oState.RunGuid);
                                oActivityNotification.ID = this.ID;
                                oActivityNotification.TimeStamp = DateTime.Now;
                                oActivityNotification.ActivityDictionary.Add("GFactor_Start", "");
                                McsManager.GetMcs().SendMessage(oActivityNotification);

                                //actual measurement
                                WellwiseAction oSubActionalble = action as WellwiseAction;
                                //reference
                                this.RunMeasurementOverRange(oState, m_oReferences.Ranges, "GFACTOR.REFERENCE", oSubActionalble.Actions);
                                //blank
                                this.RunMeasurementOverRange(oState, m_oBlanks.Ranges, "GFACTOR.BLANK", oSubActionalble.Actions);

                                //calc
                                if (this.IsCompleteForGFactorCalculation())
                                {
                                    gf = this.CalculateGFactor();
                                    if (this.Logging.Log.IsDebugEnabled)
                                    {
                                        this.Logging.Debug("MCS Posting GFactor Result");
                                    }
                                   
                                    //notify finish
                                    oActivityNotification = new ActivityNotification(oState.RunGuid);
                                    oActivityNotification.ID = this.ID;
                                    oActivityNotification.TimeStamp = DateTime.Now;
                                    // Reports the stored field, which equals gf just returned by
                                    // CalculateGFactor.
                                    oActivityNotification.ActivityDictionary.Add("GFactor_End", this.m_dGFactor);
                                    McsManager.GetMcs().SendMessage(oActivityNotification);

                                    if (option == SavingOption.SaveGFactor)
                                    {
                                        // save GFactor
                                        this.SaveGFactorForRange(oState, oSubActionalble.Actions, gf);
                                    }

                                    // Stops after the first completed calculation, so later
                                    // well-wise actions in this list are not measured.
                                    return;
                                }
                            }
                            else if (oSubActionable != null)
                            {
                                // The return above ends only this recursion level; the caller's
                                // loop continues with its next action.
                                this.RunGFactorMeasurement(oState, gfactorMode, oSubActionable.Actions, option);
                            }
                        }
                        break;
                    }
                default:
                    {
                        // Any mode other than separated or mixed is rejected before any scanning.
                        throw MeasurementException.ParameterOutOfRange("GFactorMode");
                    }
            }
        }

        /// <summary>
        /// Saves the GFactor for the GFactor calibration label of a fluorescence polarization measurement 
        /// to the tube stacker state container.
        /// </summary>
        /// <param name="actionList">The gfactor calibration's action list</param>
        /// <param name="gFactor">The calculated G factor</param>
        private void SaveGFactorForRange(IRunState oState, IList actionList, double gFactor)
        {
            // Uses the first FluorescenceRatioReadingAction at a level, recursing into
            // sub-actionables that come before it. Each label adds an EXCITATIONn and EMISSIONn
            // entry, numbered from 1. Each entry has the form slide
            // description:wavelength:bandwidth:usage, and all are saved with the G-factor and the
            // current time through the reader's polarization interface.
            foreach (Action action in actionList)
            {
                ISubActionable oSubActionable = action as ISubActionable;
                if (action.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    FluorescenceRatioReadingAction reading = action as FluorescenceRatioReadingAction;

                    IPolarization oPolarizationFilter = oState.Reader.Polarization;
                    IEmission oEmissionFilter = oState.Reader.Emission;
                    IExcitation oExcitationFilter = oState.Reader.Excitation;
                    Dictionary<string, string> oGFactorFilters = new Dictionary<string, string>();

                    int nFilterSetNr = 1;
                    foreach (FluorescenceRatioLabel label in reading)
                    {
                        string sFilter = string.Format("{0}:{1}:{2}:{3}",
                                                        oExcitationFilter.GetExcitationFilterSlideDescription(),
                                                        label.ExFilter.Wavelength.ToString(),
                                                        label.ExFilter.Bandwidth.ToString(),
                                                        label.ExFilter.Usage);

                        oGFactorFilters.Add("EXCITATION" + nFilterSetNr.ToString(), sFilter);

                        sFilter = string.Format("{0}:{1}:{2}:{3}",
                                                        oEmissionFilter.GetEmissionFilterSlideDescription(),
                                                        label.EmFilter.Wavelength.ToString(),
                                                        label.EmFilter.Bandwidth.ToString(),
                                                        label.EmFilter.Usage);

                        oGFactorFilters.Add("EMISSION" + nFilterSetNr.ToString(), sFilter);

                        nFilterSetNr++;
                    }
                    Dictionary<string, string> oGFactorSaveResult = new Dictionary<string, string>();
                    oPolarizationFilter.SaveGFactor(oGFactorFilters, gFactor, DateTime.Now, oGFactorSaveResult);
                    // Only the first ratio reading at this level is saved; sub-lists visited
                    // earlier may already have saved as well.
                    break;
                }
                else if (oSubActionable != null)
                {
                    // recurse into the next level
                    this.SaveGFactorForRange(oState, oSubActionable.Actions, gFactor);
                }
            }
        }


        #region gfactor measurement methods
        /// <summary>
        /// Each plate range string is split into its first and last position, converted to
        /// zero-based numbers, and scanned as a rectangle. Each range triggers its own reader
        /// preparation, scan and compaction under the same data name.
        /// </summary>
        public void RunMeasurementOverRange(IRunState oState, Collection<PlateRange> oRanges, string dataName, IList actionList)
        {
            int colStart = 0;
            int rowStart = 0;
            int colEnd = 0;
            int rowEnd = 0;
            StringRange xSampleCaseRange = null;
            foreach (PlateRange oPlateRange in oRanges)
            {
                xSampleCaseRange = new StringRange(oPlateRange.Range);

                // The conversion returns column first, then row, into these variables, which are
                // passed on in that order.
                GridPositionName.AlphaNumericStringToNumerics(xSampleCaseRange.First, GridBasedTo.ZeroBased, ref colStart, ref rowStart);
                GridPositionName.AlphaNumericStringToNumerics(xSampleCaseRange.Last, GridBasedTo.ZeroBased, ref colEnd, ref rowEnd);
                this.RunMeasurementOverRange(oState, colStart, rowStart, colEnd, rowEnd, dataName, actionList);
            }
        }

        /// <summary>
        /// This function will needs to be called as frequently as 
        /// necessary to determine the correct GFactor calculation.
        /// </summary>
        protected int RunMeasurementOverRange(IRunState oState, int iStartRow, int iStartColumn, int iEndRow, int iEndColumn, string dataName, IList actionList)
        {
            // find requested measurement label
            foreach (Action action in actionList)
            {
                ISubActionable oSubActionable = action as ISubActionable;
                if (action.GetType() == typeof(FluorescenceRatioReadingAction))
                {
                    // Break rather than continue: a non-preferred reading ends the search at this
                    // list level, so later actions at the same level are not examined.
                    if (this.PreferredRatioReading != null && action != this.PreferredRatioReading)
                    {
                        break;
                    }

                    // Replaces the reading given to the constructor; the scan data handlers index
                    // this reading's labels by label number.
                    m_oRatioReading = action as FluorescenceRatioReadingAction;
                    IMeasurement oReadingDriver = oState.Reader.Measurement;
                    IPolarization oPolarizationFilter = oState.Reader.Polarization;
                    int oLabelCount = m_oRatioReading.Labels.Count;

                    // In FP mode with a one-label polarization unit, only the first label's
                    // parameters are sent; that reader returns both labels in one result, which
                    // HandleScanData splits.
                    if (oReadingDriver.GetMeasurementMode() == "FP" && oPolarizationFilter != null && oPolarizationFilter.SupportsOneLabelOnly)
                    {
                        oLabelCount = 1;
                    }

                    oReadingDriver.SetNumberOfLabels(oLabelCount);
                    for (int i = 0; i < oLabelCount; i++)
                    {
                        IFluorescenceRatioLabel oReadingLabel = m_oRatioReading.Labels[i] as IFluorescenceRatioLabel;
                        FluorescenceRatioReadingAction.SendMeasurementParameters(oState, i, oReadingLabel);
                    }
                    // Must follow the label setup; passing this makes HandleScanData receive the
                    // scan results.
                    oReadingDriver.Prepare("NOREF", this);

                    // Must run before ScanOverRange because it decides which branch
                    // ScanOverGridPosition takes.
                    PrepareMultipleReadsPerWell(oState, m_oRatioReading);

                    this.ScanOverRange(oState, iStartRow, iStartColumn, iEndRow, iEndColumn, dataName, actionList);
                    break;
                }
                else if (oSubActionable != null)
                {
                    // recurse into the next level
                    this.RunMeasurementOverRange(oState, iStartRow, iStartColumn, iEndRow, iEndColumn, dataName, oSubActionable.Actions);
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Reference PAR and PERP means are always required; blank means are required only when
        /// blank ranges are configured.
        /// </summary>
        protected bool IsCompleteForGFactorCalculation()
        {
            if (this.HasGFactorReferenceParMean == false)
                return false;

            if (this.HasGFactorReferencePerpMean == false)
                return false;

            if (m_oBlanks.Ranges.Count > 0)
            {
                if (this.HasGFactorBlankParMean == false)
                    return false;

                if (this.HasGFactorBlankPerpMean == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Computes G = (refPerp - blankPerp)(1 + P) / ((refPar - blankPar)(1 - P)). For example,
        /// refPar 1000, refPerp 800, blanks 100 each and value 100 give P = 0.1 and G = 700 * 1.1 /
        /// (900 * 0.9) = 770 / 810 ≈ 0.95. The result is stored in m_dGFactor and logged.
        /// </summary>
        protected virtual double CalculateGFactor()
        {
            double referenceParMean = this.GFactorReferenceParMean;
            double referencePerpMean = this.GFactorReferencePerpMean;
            double blankParMean = 0;
            double blankPerpMean = 0;

            if (m_oBlanks.Ranges.Count > 0)
            {
                blankParMean = this.GFactorBlankParMean;
                blankPerpMean = this.GFactorBlankPerpMean;
            }

            double differenceParValue = referenceParMean - blankParMean;
            double differencePerpValue = referencePerpMean - blankPerpMean;

            // Rejects a reference total below 1.5 times the blank total, e.g. references summing
            // to 250 with blanks summing to 200 fail because 250 < 300.
            if (referenceParMean + referencePerpMean < 1.5 * (blankParMean + blankPerpMean))
            {
                throw MeasurementException.CannotCalculateGFactor("(referenceParMean + referencePerpMean) > 1.5 * (blankParMean + blankPerpMean)");
            }

            // Integer value scaled down, e.g. 100 becomes 0.1; if the value reached 1000, (1 - dP)
            // would be zero and the division would give infinity.
            double dP = m_iPolarizationValue / 1000.0;

            m_dGFactor = differencePerpValue * (1 + dP) / (differenceParValue * (1 - dP));

            if (Logging.Log.IsInfoEnabled)
            {
                string info = String.Format(
                @"GFactor Calculation with the following parameters:
            referenceParMean = {0}   referencePerpMean = {1}
            blankParMean  = {2}   blankPerpMean = {3}
        dIpar = {4}   dIperp = {5}   dP = {6}
  Calculated GFactor = {7}",
                    referenceParMean, referencePerpMean,
                    blankParMean, blankPerpMean,
                    differenceParValue, differencePerpValue, dP,
                    m_dGFactor);

                Logging.Info(info);
            }

            return m_dGFactor;
        }

        /// <summary>
        /// Averages over all m_dataArray entries whose key starts with the filter, e.g. PAR or
        /// PERP. The mean is the mean of the per-well means, so wells with means 100 and 200 give
        /// 150 whatever their sample counts. Min and max run across all samples. With no match, it
        /// returns 0 and leaves mean 0, min MaxValue and max MinValue.
        /// </summary>
        protected virtual int GetCompactedScanData(string filter, ref double dataMean, ref double dataMin, ref double dataMax)
        {

            dataMean = 0;
            dataMin = double.MaxValue;
            dataMax = double.MinValue;
            double sum = 0;

            int count = 0;
            foreach (KeyValuePair<string, GFactorCalibrationWellData> pair in m_dataArray)
            {
                // Prefix match on the alignment that starts every key; PAR never matches a PERP
                // key because the second character differs.
                if (pair.Key.Substring(0, filter.Length) == filter)
                {
                    GFactorCalibrationWellData actData = pair.Value;
                    double[] dblValue = Statistic.ToDouble(actData.MeasValueData);
                    sum += Statistic.Mean(dblValue);
                    ++count;

                    double max = Statistic.Max(dblValue);
                    double min = Statistic.Min(dblValue);
                    if (min < dataMin)
                    {
                        dataMin = min;
                    }
                    if (max > dataMax)
                    {
                        dataMax = max;
                    }
                }
            }

            if (count > 0)
            {
                dataMean = sum / count;
            }

            return count;
        }

        /// <summary>
        /// Iterates the rectangle from the top left, horizontally and column-wise, since
        /// scanSerpentine is fixed to false. The plate moves only when the path item's Y changes,
        /// each position in the item is scanned, and the PAR and PERP statistics of this pass are
        /// compacted under dataName.
        /// </summary>
        protected virtual void ScanOverRange(IRunState oState, int iStartRow, int iStartColumn, int iEndRow, int iEndColumn, string dataName, IList actionList)
        {
            RectangularGridIterator gridIterator = new RectangularGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);

            bool scanSerpentine = false;
            IMovementReader oMovementReader = oState.Reader.Movement;

            GridPathItem gridPathItem = gridIterator.First(
                IterationStart.Left_Top,
                IterationDirection.Horizontal,
                (scanSerpentine ? IterationStepping.Serpentine : IterationStepping.Columnwise),
                IterationOptimization.AllWellsInCenterRange,
                iStartRow, iStartColumn, iEndRow, iEndColumn);

            // Cleared so compaction covers only wells scanned in this call; earlier ranges'
            // entries survive only as compacted results.
            m_dataArray.Clear();

            int nCurrentYabs = int.MinValue;
            while (gridPathItem != null)
            {
                // Pushed for the duration of this item so code running during the scan sees the
                // current path item in the run state; popped below.
                oState.GridPathItems.Push(gridPathItem);
                if (gridPathItem.From.CoordinateY != nCurrentYabs)
                {
                    if (Logging.Log.IsInfoEnabled)
                    {
                        string sLogMsg = String.Format("Move to position well={0} : x={1} y={2}", oState.ActiveWellName, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY);
                        Logging.Info(sLogMsg);
                    }
                    oMovementReader.MoveToAbsolute("MTP"
                        , "X", gridPathItem.From.CoordinateX
                        , "Y", gridPathItem.From.CoordinateY);
                    nCurrentYabs = gridPathItem.From.CoordinateY;
                }

                foreach (GridPosition oGridPosition in gridPathItem.GridPositions)
                {
                    if (Logging.Log.IsDebugEnabled)
                    {
                        string sLogMsg = String.Format("Polarization Scan for {3} over position well={0} : x={1} y={2}", oState.ActiveWellName, gridPathItem.From.CoordinateX, gridPathItem.From.CoordinateY, dataName);
                        Logging.Debug(sLogMsg);
                        System.Diagnostics.Trace.WriteLine(sLogMsg);
                    }

                    this.ScanOverGridPosition(oState, oGridPosition, dataName);

                    // Keeps the first data name per position, so a later scan of the same well
                    // does not overwrite it.
                    if (m_MeasuredWells.ContainsKey(oGridPosition.GridPosName) == false)
                    {
                        m_MeasuredWells.Add(oGridPosition.GridPosName, dataName);
                    }
                }

                oState.GridPathItems.Pop();
                gridPathItem = gridIterator.Next();
            }

            this.CompactScanResults(dataName);
        }

        /// <summary>
        /// Adds MEAN, MIN and MAX for PAR and for PERP, each only when matching scans exist. Add is
        /// used, so compacting the same data name twice on one instance throws on the duplicate
        /// key.
        /// </summary>
        private void CompactScanResults(string dataName)
        {
            const string SEPARATOR = ".";
            const string PAR = "PAR";
            const string PERP = "PERP";

            double dataMean = 0;
            double dataMin = 0;
            double dataMax = 0;

            if (GetCompactedScanData(PAR, ref dataMean, ref dataMin, ref dataMax) > 0)
            {
                m_GFactorResults.Add(dataName + SEPARATOR + PAR + ".MEAN", dataMean);
                m_GFactorResults.Add(dataName + SEPARATOR + PAR + ".MIN", dataMin);
                m_GFactorResults.Add(dataName + SEPARATOR + PAR + ".MAX", dataMax);
            }

            if (GetCompactedScanData(PERP, ref dataMean, ref dataMin, ref dataMax) > 0)
            {
                m_GFactorResults.Add(dataName + SEPARATOR + PERP + ".MEAN", dataMean);
                m_GFactorResults.Add(dataName + SEPARATOR + PERP + ".MIN", dataMin);
                m_GFactorResults.Add(dataName + SEPARATOR + PERP + ".MAX", dataMax);
            }
        }

        /// <summary>
        /// Queues one well-data object per label, in label order, before issuing the reader command
        /// for the single position. HandleScanData dequeues them in the same order, so the queue
        /// order and the label order must stay aligned.
        /// </summary>
        private void ScanOverGridPosition(IRunState oState, GridPosition pos, string dataName)
        {
            GridPathItem oGridPathItem = new GridPathItem();
            oGridPathItem.AddGridPosition(pos);

            if (!m_bIsMultiplReadPerWell)
            {
                // Single read: measurement IDs run 1, 2, ... across labels, and the row key
                // carries the filter usages and a zero-based index, e.g. SCAN.GFACTOR[A|A].0.
                int nMeasurementID = 0;
                foreach (FluorescenceRatioLabel oRatioLabel in m_oRatioReading.Labels)
                {
                    Dictionary<string, object> oProperties = new Dictionary<string, object>();

                    oProperties.Add("SCAN.SINGLEREAD", true);
                    oProperties.Add("SCAN.HEADER.TYPE", dataName);

                    Dictionary<string, object> oMeasurmentParameter = new Dictionary<string, object>();
                    oMeasurmentParameter.Add("SCAN.LABEL.EXFILTER", oRatioLabel.ExFilter);
                    oMeasurmentParameter.Add("SCAN.LABEL.EMFILTER", oRatioLabel.EmFilter);

                    string sRowKey = String.Format("SCAN.GFACTOR[{0}|{1}].{2}", oRatioLabel.ExFilter.Usage, oRatioLabel.EmFilter.Usage, nMeasurementID);

                    EnqueueWellData(oState, m_oRatioReading, sRowKey, pos.GridPosName, pos.GridY, pos.GridX, (nMeasurementID + 1), oState.Cycles.ToString(), oProperties, oMeasurmentParameter);

                    nMeasurementID++;
                }

                // Issue the measurement command to the reader
                new FluorescenceRatioReadingAction().ScanXSingleRatioReading(oState, oGridPathItem, this, this.Logging);
            }
            else
            {
                // Multiple reads: each read point gets one entry per label. The measurement ID is
                // zero-based and shared by all labels of a point, so 2 points and 2 labels give
                // IDs 0, 0, 1, 1. The per-filter index restarts at 0 for every point.
                int nMeasurementID = 0;
                int MaxMeasurePoints = m_multipleGridPathItems.CountPositions;

                foreach (GridPathItem gridPathItem in m_multipleGridPathItems)
                {
                    foreach (GridPosition gridPosition in gridPathItem.GridPositions)
                    {
                        int nMeasurementIDPerFilter = 0;

                        foreach (FluorescenceRatioLabel oRatioLabel in m_oRatioReading.Labels)
                        {
                            string sReadPointName = String.Format("{0}/{1}", (gridPosition.GridX), (gridPosition.GridY));
                            // Built as ID=point number:total points[x/y], e.g. point 1 of 4 at
                            // grid 2/3 gives ID=1:4[2/3] with this measurement's ID in front.
                            string sRowColKey = String.Format("{0}={1}:{2}[{3}]", ID, nMeasurementID + 1, MaxMeasurePoints, sReadPointName);
                            string sRowKey = String.Format("{0}[{1}]", pos.GridPosName, sReadPointName);

                            Dictionary<string, object> oProperties = new Dictionary<string, object>();
                            oProperties.Add("SCAN.MULTIPLEREADS", sRowColKey);
                            oProperties.Add("SCAN.MULTIPLEREADS.READPOINT", sReadPointName);
                            oProperties.Add("SCAN.MULTIPLEREADS.GRID.X", gridPosition.GridX);
                            oProperties.Add("SCAN.MULTIPLEREADS.GRID.Y", gridPosition.GridY);
                            oProperties.Add("SCAN.MULTIPLEREADS.OFFSET.X", gridPosition.CoordinateX);
                            oProperties.Add("SCAN.MULTIPLEREADS.OFFSET.Y", gridPosition.CoordinateY);

                            Dictionary<string, object> oMeasurmentParameter = new Dictionary<string, object>();
                            oMeasurmentParameter.Add("SCAN.LABEL.EXFILTER", oRatioLabel.ExFilter);
                            oMeasurmentParameter.Add("SCAN.LABEL.EMFILTER", oRatioLabel.EmFilter);

                            string sPolKey = String.Format("SCAN.GFACTOR[{0}|{1}].{2}", oRatioLabel.ExFilter.Usage, oRatioLabel.EmFilter.Usage, nMeasurementIDPerFilter);

                            EnqueueWellData(oState, m_oRatioReading, sPolKey, sRowKey, pos.GridY, pos.GridX, nMeasurementID, oState.Cycles.ToString(), oProperties, oMeasurmentParameter);

                            nMeasurementIDPerFilter++;
                        }

                        nMeasurementID++;
                    }
                }

                new FluorescenceRatioReadingAction().ScanXMultipleRatioReading(oState, oGridPathItem, this.m_multipleGridPathItems, this, this.Logging);
            }
        }

        /// <summary>
        /// The flag is refreshed for every reading. The read-point layout is built only while still
        /// null, so the first reading's layout is reused for later readings on this instance.
        /// </summary>
        private bool PrepareMultipleReadsPerWell(IRunState oState, FluorescenceRatioReadingAction readingAction)
        {
            m_bIsMultiplReadPerWell = readingAction.IsMultipleReadsPerWell(oState);

            if (m_bIsMultiplReadPerWell && m_multipleGridPathItems == null)
            {
                m_multipleGridPathItems = readingAction.MultipleReadsGridPathItems(oState);

                m_iGridPathPositions = m_multipleGridPathItems.CountPositions;
            }

            return m_bIsMultiplReadPerWell;
        }
        #endregion
        #endregion

        /// <summary>
        /// Passed to RunGFactorMeasurement; only SaveGFactor triggers SaveGFactorForRange after a
        /// successful calculation.
        /// </summary>
        public enum SavingOption
        {
            SaveGFactor,
            DontSaveGFactor
        }
    }
}
