/*
 * Runs a luminescence measurement. Parsing turns each script reading item into a
 * LuminescenceRatioReadingAction child, makes the first one the reference, and records the largest
 * integration and dark times. At run time PrepareMeasurementMode and PrepareGlobalSettings set the
 * LUM mode, the Z height and the integration prepare time. When there is more than one reading,
 * the per-reading preparation is repeated whenever the active reading changes. RunPrepare enqueues
 * a well-data entry that HandlePrepareData later dequeues, and HandleScanData dequeues one entry
 * per scan result. Both handlers copy incoming LUMI.* keys into SCAN.* or PREPARE.* entries and
 * send the well data through the MCS, so results must arrive in the order the entries were queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Measurement.Common;
using Garlario.At.Communication.Common;
using Garlario.At.Measurement.Server.Actions.Data;
using Garlario.At.Measurement.Grid;

namespace Garlario.At.Measurement.Server.Actions
{
    public class LuminescenceMeasurementAction : MeasurementCommon, ILuminescenceMeasurementAction
    {
        #region constructor
        public LuminescenceMeasurementAction()
            : base("LUMINESCENCE")
        {
        }
        #endregion

        /// <summary>
        /// Largest dark time reported by the parsed readings, or a default derived in Parse.
        /// PrepareGlobalSettings sends it as the INTEGRATION prepare time.
        /// </summary>
        private int m_iDarkIntegrationTime;
        private int m_iMaxIntegrationTime;
        /// <summary>
        /// -1 marks "not yet parsed"; IsMultiMeasurement throws until Parse has counted the
        /// readings.
        /// </summary>
        private int m_iNumberOfMeasurements = -1;

        /// <summary>
        /// Narrows the base script with "as", so it yields null when the base script is not a
        /// MeasurementLuminescence.
        /// </summary>
        private Garlario.At.DocumentManagement.Reader.MeasurementLuminescence ScriptBase
        {
            get { return base.ScriptBase as Garlario.At.DocumentManagement.Reader.MeasurementLuminescence; }
        }

        private bool IsMultiMeasurement
        {
            // True only when Parse counted at least two ratio readings. With exactly one reading,
            // the reference preparation done up front is reused for every well.
            get 
            {
                if (m_iNumberOfMeasurements < 0)
                    throw MeasurementException.ValueOutOfRange(m_iNumberOfMeasurements);

                return m_iNumberOfMeasurements > 1; 
            }
        }


        public virtual ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, Garlario.At.DocumentManagement.Reader.MeasurementLuminescence oScriptBase)
        {
            // The base parse runs first, and the timing fields are then reset so that the maxima
            // gathered by ParseItem while the child actions are parsed start from zero.
            ValidationMessages oVMS = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            m_iDarkIntegrationTime = 0;
            m_iMaxIntegrationTime = 0;
            
            oVMS.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, oScriptBase.Actions, m_Actions));

            // Counts the ratio readings in m_Actions. ReadingTime items never reach that list, so
            // they add nothing to the count.
            m_iNumberOfMeasurements = m_Actions.CountType(typeof(RatioReadingActionBase), ActionListCountType.Type);
            // If no item supplied a dark time, it defaults to three times the largest integration
            // time. For example, a maximum of 1000 gives 3000. If the maximum is also 0, the dark
            // time stays 0.
            if (m_iDarkIntegrationTime == 0)
                m_iDarkIntegrationTime = m_iMaxIntegrationTime * 3; // default: three times ExpPeriod

            return oVMS;
        }

        // return true if item could be parsed
        public override ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, object oAction, IFactory classFactory, IActionList actions)
        {
            // Dispatches on the exact runtime type, so subclasses of these script types fall
            // through to the base parser.
            ValidationMessages oVMS = new ValidationMessages();
            if (oAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.MeasurementReading))
            {
                Garlario.At.DocumentManagement.Reader.MeasurementReading oMeasurementModeReading = oAction as Garlario.At.DocumentManagement.Reader.MeasurementReading;
                LuminescenceRatioReadingAction oRatioReadingAction = new LuminescenceRatioReadingAction();
                // The first reading parsed becomes the reference. PrepareMeasurementMode and
                // PrepareAfterPlateIn prepare it, and RunBeforeMeasurement sends its beam
                // parameters.
                if (!HasReferenceReadingAction) // first RatioReadingAction becomes Reference
                    ReferenceReadingAction = oRatioReadingAction;
                
                oVMS.AddRange(oRatioReadingAction.Parse(oParseState, this, oParent, classFactory, oMeasurementModeReading));

                int iTmpMaxIntegrationTime = 0;
                int iTmpDarkIntegrationTime = 0;
                // The child reports its own maxima, and only the larger values are kept. For
                // example, children with 500 and 1000 leave m_iMaxIntegrationTime at 1000.
                oRatioReadingAction.GetMaxTiming(ref iTmpMaxIntegrationTime, ref iTmpDarkIntegrationTime);
                m_iMaxIntegrationTime = Math.Max(iTmpMaxIntegrationTime, m_iMaxIntegrationTime);
                m_iDarkIntegrationTime = Math.Max(iTmpDarkIntegrationTime, m_iDarkIntegrationTime);

                actions.Add(oRatioReadingAction);
            }
            else if (oAction.GetType() == typeof(Garlario.At.DocumentManagement.Reader.ReadingTime))
            {
                Garlario.At.DocumentManagement.Reader.ReadingTime oLumiModeReadingTime = oAction as Garlario.At.DocumentManagement.Reader.ReadingTime;
                // A ReadingTime item only raises the timing maxima; no action is added for it.
                m_iDarkIntegrationTime = Math.Max(oLumiModeReadingTime.Dark, m_iDarkIntegrationTime);
                m_iMaxIntegrationTime = Math.Max(oLumiModeReadingTime.IntegrationTime, m_iMaxIntegrationTime);
            }
            else
            {
                oVMS.AddRange(base.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions));
            }

            return oVMS;
        }


        #region run method
        public override void PrepareMeasurementMode(IRunState oState)
        {
            // Runs HandleScanData once with null before any real scan data arrives.
            InitiateJITPrecompiling();

            IMeasurement oMeasurement = oState.Reader.Measurement;

            // The mode is set before PrepareGlobalSettings resets the scan settings and positions
            // Z for LUM.
            oMeasurement.SetMeasurementMode("LUM", ""); // default: no BeamDir

            PrepareGlobalSettings(oState);

            // prepare also ReferenceReadingAction
            if (HasReferenceReadingAction)
                PrepareReadingAction(oState, ReferenceReadingAction);
        }

        public override void PrepareGlobalSettings(IRunState oState)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;
            ITiming oTiming = oState.Reader.Timing;
            IVariables oVariables = oState.Reader.Variables;
            var oMovement = oState.Reader.Movement;
            IPosition oPosition = oState.Reader.Position;
            var oEmission = oState.Reader.Emission;

            oMeasurement.ResetScanSettings();
            // Clearing the active reading makes the next IsActiveReadingAction check fail, so the
            // following per-reading path prepares its reading again.
            ClearActiveReadingAction();

            // Set Measurement height
            int iHeight = SampleCaseAction.GetUsableHeight(oState.ActiveSampleCase) + oVariables.LumiSecurityHeight;
            oPosition.SetPosition("LUM", "Z", iHeight);

            // The dark integration time from Parse is sent as the INTEGRATION prepare time.
            oTiming.SetPrepareTime("INTEGRATION", m_iDarkIntegrationTime);
        }

        public override void RunPrepare(IRunState oState, RatioReadingActionBase reading)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;
            // Queued before the instrument prepare is started, so the entry is waiting when
            // HandlePrepareData dequeues it for the prepare result.
            EnqueueWellData(oState, reading, "LUMI.PREPARE.REF", "PREPARE POSITION", 0, 0, 1, oState.Cycles.ToString(), MeasurementWellData.NoAddDictionary, MeasurementWellData.NoAddInfo);

            base.RunPrepare(oState, reading);

            var start = Garlario.At.Common.TimeoutTicker.TickCount;
            oMeasurement.Prepare("REF", this);
            // The prepare call is timed, and both the start tick and the elapsed ticks are stored
            // multiplied by 1000 under the reading's hash code with the PREPARE.REF tag.
            var ticks = Garlario.At.Common.TimeoutTicker.TickCount - start;
            oState.RunTickers.SetTicker(reading.GetHashCode(), "PREPARE.REF", new RunTicker((ulong)(start * 1000), ticks * 1000));
        }

        protected override void PrepareAction(object oAction, IRunState oState, IActionList actionList)
        {
            if (oAction.GetType() == typeof(LuminescenceRatioReadingAction))
            {
                // Do noting else
                if (IsMultiMeasurement)
                {
                    // prepare measurement mode also: (Lumi) (range out mode not applicable in Lumi)
                    // prepare of RatioReadingAction must be done here in order to allow several reading points per well
                    LuminescenceRatioReadingAction oRatioReading = oAction as LuminescenceRatioReadingAction;
                    if (!IsActiveReadingAction(oRatioReading))
                    {
                        PrepareGlobalSettings(oState);

                        if (PrepareReadingAction(oState, oRatioReading))
                        {
                            IMeasurement oMeasurement = oState.Reader.Measurement;
                            oMeasurement.Prepare("NOREF", this);
                        }
                    }
                }
            }
            else // call base for additional checks
                base.PrepareAction(oAction, oState, actionList);
        }

        /// <summary>
        /// Well data created without an id uses MCSGuid.
        /// </summary>
        public override MeasurementWellData NewWellData()
        {
            return new LuminescenceWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(System.Guid uid)
        {
            return new LuminescenceWellData(uid);
        }

        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            // always perform moves up and down from the plate.
            // Luminescence must not use PlateIn over range. Cave Devices can not be used with PlateIn
            if (actionList.Count == 1 && actionList[0].GetType() == typeof(LuminescenceRatioReadingAction))
            {
                if (oState.ExcludedWells.Count > 0)
                    return false;

                LuminescenceRatioReadingAction oRatioReading = actionList[0] as LuminescenceRatioReadingAction;
                if (oRatioReading.IsMultipleReadsPerWell(oState))
                    return false;

                return IsOnTheFlyScanAllowed;
            }

            return false;
        }

        public override void RunActionOverGridPosition(IRunState oState, object oAction, GridPathItem item, IActionList actionList)
        {
            if (oAction.GetType() == typeof(LuminescenceRatioReadingAction))
            {
                var oLuminescenceRatioReading = oAction as LuminescenceRatioReadingAction;
                IMovementReader oReaderMovement = oState.Reader.Movement;
                IMeasurement oMeasurement = oState.Reader.Measurement;

                // With several readings, a change of active reading re-prepares the settings, runs
                // the NOREF prepare, and moves the plate to the path item's start coordinates
                // before scanning.
                if (IsMultiMeasurement)
                {
                    // prepare measurement mode also: (Lumi) (range out mode not applicable in Lumi)
                    // prepare of RatioReadingAction must be done here in order to allow several reading points per well
                    if (!IsActiveReadingAction(oLuminescenceRatioReading))
                    {
                        PrepareGlobalSettings(oState);

                        if (PrepareReadingAction(oState, oLuminescenceRatioReading))
                        {
                            oMeasurement.Prepare("NOREF", this);

                            // first assume that the plate is moved out
                            oReaderMovement.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                        }
                    }
                }
                else
                {
                    // plate only moved out: fast but not very secure because of collisions. 
                    if (oReaderMovement.IsPlateOut())
                        oReaderMovement.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                }
                // Reached on both branches, so every grid item is scanned whether or not it was
                // re-prepared.
                RunScan(oState, oLuminescenceRatioReading, item);
            }
            else
            {
                base.RunActionOverGridPosition(oState, oAction, item, actionList);
            }
        }

        protected override bool RunBeforeMeasurement(IRunState oState)
        {
            Logging.Info("CHECKS before Luminescence Measurement");

            // The reference reading's beam parameters are sent before the default checks run;
            // without a reference only the checks run. The method always returns true.
            if (HasReferenceReadingAction)
            {
                IMeasurement oMeasurement = oState.Reader.Measurement;
                oMeasurement.SetMeasurementMode("LUM", ""); // default: no BeamDir

                var oRatioReading = ReferenceReadingAction as LuminescenceRatioReadingAction;
                oRatioReading.SendBeamParameters(oState);
            }

            IChecking oChecking = oState.Reader.Checking;
            oChecking.DefaultChecksBeforeMeasurement("LUM", "");
            return true;
        }

        protected override void RunAfterMeasurement(IRunState oState)
        {
            // In a stacker kinetic run, only the last cycle runs the after-measurement checks.
            if ((oState.KineticState.RunKineticAsStackerKinetic)
                            && (!oState.KineticState.IsLastCycle))
            {
                return;
            }

            Logging.Info("CHECKS after Luminescence Measurement");

            IChecking oChecking = oState.Reader.Checking;
            oChecking.DefaultChecksAfterMeasurement("LUM", "");
        }

        public override void PrepareForPlateOut(IRunState oState)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;
            oMeasurement.PrepareForPlateOut();
        }

        /// <summary>
        /// Rebuilds the same settings as PrepareMeasurementMode, without the null scan-data call or
        /// the mode change, and then lets the instrument finish its plate-in preparation.
        /// </summary>
        public override void PrepareAfterPlateIn(IRunState oState)
        {
            // this creates similar state as if entering the measurement Server
            PrepareGlobalSettings(oState);

            if (HasReferenceReadingAction)
                PrepareReadingAction(oState, ReferenceReadingAction);

            IMeasurement oMeasurement = oState.Reader.Measurement;
            oMeasurement.PrepareAfterPlateIn();
        }
        #endregion

        #region handle data

        public override void HandlePrepareData(object data)
        {
            Dictionary<string, object> dic = data as Dictionary<string, object>;
            // Consumes the entry that RunPrepare queued, so each prepare result must match one
            // earlier RunPrepare call.
            LuminescenceWellData wellData = DequeueWellData() as LuminescenceWellData;

            object o;
            if (dic.TryGetValue("LUMI.PREPARE.DARK.COUNTS", out o))
            {
                int[] prepareCounts = (int[])o;
                Logging.InfoDump("Prepare Counts : ", prepareCounts, 0, prepareCounts.Length, DumpType.Array);
                wellData.DataDictionary.Add("PREPARE.MEASDARK.COUNTS", prepareCounts);
            }

            // handle ticker value(s)
            if (dic.TryGetValue("LUMI.PREPARE.DARK.TICKER", out o))
            {
                int[] prepareTickers = (int[])o;
                Logging.InfoDump("Prepare Tickers : ", prepareTickers, 0, prepareTickers.Length, DumpType.Array);
                wellData.DataDictionary.Add("PREPARE.TICKER", prepareTickers);
                // The ticker is keyed by reading ID and well name. Its value is the first received
                // ticker times 1000; when no ticker arrives, RunTickerBase.TickCount is used
                // instead.
                wellData.RunState.RunTickers.SetTicker(
                    wellData.ReadingAction.ID, 
                    wellData.RunState.ActiveWellName,
                    new RunTicker((ulong)prepareTickers[0] * 1000));
            }
            else
                wellData.RunState.RunTickers.SetTicker(wellData.ReadingAction.ID, wellData.RunState.ActiveWellName, RunTickerBase.TickCount);

            // handle validation
            string[] validation = { "VALID" };
            // Prepare data is always marked VALID, whatever the instrument sent.
            wellData.DataDictionary.Add("PREPARE.VALIDATION", validation);

            if (Logging.Log.IsDebugEnabled) 
                Logging.Debug("MCS Sending Prepare Well Data for: " + wellData.RunState.ActiveWellName);

            McsManager.GetMcs().SendMessage(wellData);

            if (Logging.Log.IsDebugEnabled) Logging.Debug("MCS Sending done. Return to Scan Data");
        }

        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            // Calling this raises an exception; this action does not support cleaning up the queue
            // after prepare data.
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in LuminescenceAction.");
        }

        public override void HandleScanData(object data)
        {
            // A null argument returns before any entry is dequeued, which is the case for the call
            // from InitiateJITPrecompiling.
            if (data == null)
                return;

            Dictionary<string, object> dic = data as Dictionary<string, object>;
            LuminescenceWellData wellData = DequeueWellData() as LuminescenceWellData;

            // for MCS ticking
            wellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);

            string sScan_Info = "SCAN for Well={0} Row={1}/Col={2}  MeasNr={3} Cycle={4}";
            string sScanTxt;

            // dump scan info
            sScanTxt = string.Format(sScan_Info,
                                       wellData.WellIdentifier,
                                       wellData.Row,
                                       wellData.Col,
                                       wellData.MeasurementNumber,
                                       wellData.CycleInfo.Length > 0 ? wellData.CycleInfo : "no");
            Logging.Info(sScanTxt);


            // Stays -1 when no label arrives, and then appears as Label=-1 in the log lines below.
            int label = -1;
            if (dic.TryGetValue("LUMI.SCAN.HEADER.LABEL", out object o))
            {
                label = (int)o;
                // Labels are 1-based, so label 2 selects ReadingAction[1] for the data name.
                wellData.DataName = wellData.ReadingAction[label - 1].Name;
                wellData.LabelId = label;
                wellData.DataDictionary.Add("SCAN.HEADER.LABEL", label);
            }

            if (dic.TryGetValue("LUMI.SCAN.HEADER.EMFILTER.INDEX", out o))
            {
                var filter = (int)o;
                wellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", filter);

                var attenuation = 0.0;
                // A filter index takes precedence over a plain EMFILTER value. Only the
                // attenuation under the AUTOMATIC key is stored; the other attenuation key is only
                // logged.
                if (dic.TryGetValue("LUMI.SCAN.HEADER.EMFILTER.ATTENUATION.AUTOMATIC", out o))
                {
                    attenuation = (double)o;
                    wellData.DataDictionary.Add("SCAN.HEADER.EMATTENUATION", attenuation);
                    sScanTxt = string.Format("Scan Label={0}  with EmFilter={1} EmAttenuation={2}", label, filter, attenuation);
                }
                else if (dic.TryGetValue("LUMI.SCAN.HEADER.EMFILTER.ATTENUATION", out o))
                {
                    attenuation = (double)o;
                    sScanTxt = string.Format("Scan Label={0}  with EmFilter={1} EmAttenuation[AUTO]={2}", label, filter, attenuation);
                }
                else
                {
                    sScanTxt = string.Format("Scan Label={0}  with EmFilter={1}", label, filter);
                }
                Logging.Info(sScanTxt);
            }
            else if (dic.TryGetValue("LUMI.SCAN.HEADER.EMFILTER", out o))
            {
                var filter = (int)o;
                wellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", filter);

                sScanTxt = string.Format("Scan Label={0}  with EmWavelength={1}", label, filter);
                Logging.Info(sScanTxt);
            }

            // handle counts
            if (dic.TryGetValue("LUMI.SCAN.SIGNAL.COUNTS", out o))
            {
                int[] counts = o as int[];
                Logging.InfoDump("Scan Counts : ", counts, 0, counts.Length, DumpType.Array);
                wellData.DataDictionary.Add("SCAN.SIGNAL.COUNTS", counts);
            }

            // handle ticker
            if (dic.TryGetValue("LUMI.SCAN.SIGNAL.TICKER", out o))
            {
                int[] ticker = o as int[];
                Logging.InfoDump("Scan Tickers: ", ticker, 0, ticker.Length, DumpType.Array);
                wellData.DataDictionary.Add("SCAN.SIGNAL.TICKER", ticker);
                // Uses the 1-based LabelId set above, so label 1 updates ReadingAction[0].
                var index = wellData.LabelId - 1;
                // The same first-ticker value times 1000 is recorded twice, once for the labelled
                // sub-reading and once for the reading action as a whole.
                wellData.RunState.RunTickers.SetTicker(
                    wellData.ReadingAction[index].ID,
                    wellData.RunState.ActiveWellName,
                    new RunTicker((ulong)ticker[0] * 1000));
                wellData.RunState.RunTickers.SetTicker(
                    wellData.ReadingAction.ID,
                    wellData.RunState.ActiveWellName,
                    new RunTicker((ulong)ticker[0] * 1000));
            }
            else
                wellData.RunState.RunTickers.SetTicker(wellData.ReadingAction.ID, wellData.RunState.ActiveWellName, RunTickerBase.TickCount);

            // handle intensity values
            if (dic.TryGetValue("LUMI.SCAN.SIGNAL.VALUE", out o))
            {
                int[] n = o as int[];
                Logging.InfoDump("Scan Values : ", n, 0, n.Length, DumpType.Array);
                wellData.DataDictionary.Add("SCAN.SIGNAL.VALUE", n);
            }

            // handle validation
            if (dic.TryGetValue("LUMI.SCAN.SIGNAL.VALIDATION", out o))
            {
                string sValidation = (string)o;
                wellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sValidation);

                // Details are copied only when the validation string differs from VALID.
                if (sValidation.CompareTo("VALID") != 0)
                {
                    if (dic.TryGetValue("LUMI.SCAN.SIGNAL.VALIDATION.DETAILS", out o))
                    {
                        string[] n = (string[])o;
                        wellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", n);
                    }
                }
            }

            if (Logging.Log.IsDebugEnabled)
                Logging.Debug("MCS Posting Scan Well Data for: " + wellData.WellIdentifier + Environment.NewLine);
            McsManager.GetMcs().SendMessage(wellData);
        }

        /// <summary>
        /// Forces all Just-In-Time compilation of all .NET classes
        /// that are used in the Handle Scan Data scope.
        /// </summary>
        private void InitiateJITPrecompiling()
        {
            // Passes null, which HandleScanData returns on at once, so no well data is dequeued or
            // sent.
            HandleScanData(null);
        }

        #endregion
    }

}
