/*
 * Runs a fluorescence polarization measurement. Parsing turns the script into ratio reading
 * actions and clones one reference label, which the prepare steps send to the reader in FP/TOP
 * mode. Before a run, RunBeforeMeasurement may optimize Z position and gain on that reference
 * label; in stacker kinetics it records or reuses per-plate values under the label name and its
 * "Perp_" name. Each range pass first applies or measures a G-factor and blank means, excludes
 * those wells from the main pass and records them in PreMeasuredPositions. Well data records
 * queued ahead of instrument results are dequeued in order by HandlePrepareData and
 * HandleScanData, which cache per-label dictionaries until PAR and PERP exist for a well and then
 * compute polarization through the reader. Automatic gain collects per-well maxima, lowers the
 * gain when readings approach a limit, and rescales later values by the accumulated gain factor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common;
using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions.Data;

namespace Garlario.At.Measurement.Server.Actions
{
    /// <summary>
    /// Class to represent Fluorescence Polarization Measurement Action
    /// </summary>
    public class FluorescencePolarizationMeasurementAction : MeasurementCommon, IHandleMeasurementData, IKineticable, IMultilabelKineticable
    {
        #region Class Members

        /// <summary>
        /// Variable containing the instance of a Reference label (not in ActionList)
        /// </summary>
        private FluorescenceRatioLabel m_RefLabel;

        /// <summary>
        /// Counts range passes since RunBeforeMeasurement or TerminateKineticCycle reset it to 0.
        /// RunBeforeRangeMeasurement increments it first, so the first pass is 1. The value goes to
        /// the G-factor and blank measurements as MeasurementLabelLoop and to both scan data
        /// handlers.
        /// </summary>
        private int m_iRangeMeasurementLoop;

        /// <summary>
        /// Parse copies these from the script base, but FluoPolGFactor or FluoPolBlanks items met
        /// later in ParseItem replace them. RunBeforeRangeMeasurement reads mode, references and
        /// ranges from here, and a measured G-factor is written back into
        /// m_oGFactorSettings.Factor.
        /// </summary>
        private FluoPolGFactor m_oGFactorSettings;
        private FluoPolBlanks m_oBlanksSettings;

        private ActionList m_MeasurementActions = new ActionList();
        /// <summary>
        /// Stays at -1 until Parse has counted the reading actions; IsMultiMeasurement throws on
        /// that sentinel, so asking for it before parsing fails instead of returning a guess.
        /// </summary>
        private int m_iNumberOfMeasurements = -1;

        /// <summary>
        /// Start value for the optimal gain measurement. It follows the reference label's gain at
        /// parse time and the last gain of the optimal Z measurement when Z is optimized. It resets
        /// to the default in the first cycle of a stacker or stacker-kinetic run.
        /// </summary>
        private int m_iOptimizationStartGain = FluorescenceOptimalGainMeasurement.DefaultGain;

        #endregion

        #region Constructor

        public FluorescencePolarizationMeasurementAction()
            : base("FLUORESCENCE_POLARIZATION") 
        {
        }

        #endregion

        /// <summary>
        /// Typed view of the inherited script base; the explicit cast throws InvalidCastException
        /// if the base holds a non-null object of another type.
        /// </summary>
        private MeasurementFluoPol ScriptBase
        {
            get
            {
                return ((Garlario.At.DocumentManagement.Reader.MeasurementFluoPol)(base.ScriptBase));
            }
        }

        /// <summary>
        /// True only when more than one RatioReadingActionBase was counted. In that case
        /// PrepareAction and RunActionOverGridPosition re-prepare the reader whenever a reading
        /// action that is not the active one comes up.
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

        #region Parsing

        /// <summary>
        /// Parses actions
        /// </summary>
        /// <param name="oParseState">Parse state</param>
        /// <param name="oParsingParent">Parsing parent action</param>
        /// <param name="oParent">Parent action</param>
        /// <param name="classFactory">Class factory</param>
        /// <param name="oScriptBase">Parent action settings</param>
        /// <returns>Validation messages</returns>
        public ValidationMessages Parse(IParseState oParseState, IAction oParsingParent, IAction oParent, IFactory classFactory, MeasurementFluoPol oScriptBase)
        {
            // Base parsing runs first. The G-factor and blank settings are copied next, so
            // ParseActions can still override them through ParseItem while it fills m_Actions with
            // the child readings.
            ValidationMessages messages = base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);
            
            m_oGFactorSettings = oScriptBase.GFactor;
            m_oBlanksSettings = oScriptBase.Blanks;

            messages.AddRange(oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, oScriptBase.Actions, m_Actions));

            // Counted only after child parsing, since the reading actions exist only once
            // ParseItem has added them; if two reading actions are counted the value is 2 and
            // IsMultiMeasurement becomes true.
            m_iNumberOfMeasurements = m_Actions.CountType(typeof(RatioReadingActionBase), ActionListCountType.ActionOnly);
            return messages;
        }

        /// <summary>
        /// Parses an item of actions
        /// </summary>
        /// <param name="oParseState">Parse state</param>
        /// <param name="oParsingParent">Parsing parent action</param>
        /// <param name="oParent">Parent action</param>
        /// <param name="oAction">Action</param>
        /// <param name="classFactory">Class factory</param>
        /// <param name="actions">Action list</param>
        /// <returns>Validation messages</returns>
        public override ValidationMessages ParseItem(IParseState oParseState, IAction oParsingParent, IAction oParent, object oAction, IFactory classFactory, IActionList actions)
        {	// called by actions.Parse - create Action and Label
            ValidationMessages messages = new ValidationMessages();

            // Types are compared exactly, so subclasses of these script types fall through to the
            // base ParseItem instead of being handled here.
            if (oAction.GetType() == typeof(MeasurementReading))
            {	// This is a typical readingaction
                MeasurementReading asactionreading = oAction as MeasurementReading;

                FluorescenceRatioReadingAction readingAction = new FluorescenceRatioReadingAction();
                messages.AddRange(readingAction.Parse(oParseState, this, oParent, classFactory, asactionreading, null, null, null));

                FluorescenceRatioLabel readingLabel = readingAction[0] as FluorescenceRatioLabel;
                if (readingLabel != null)
                {
                    // Every parsed reading overwrites the automatic gain flag, so with several
                    // readings the last one whose first label is a FluorescenceRatioLabel decides.
                    m_bAutomaticGain = readingLabel.Gain.AutomaticGain;
                }

                // create a reference label... if not yet set by kinetic measurement
                if (!HasReferenceReadingAction)
                {	// Set default label as reference label
                    // The first reading becomes the reference unless one is already set. Its first
                    // label is cloned into m_RefLabel, which the prepare, optimization and kinetic
                    // code edit from then on.
                    ReferenceReadingAction = readingAction;
                    m_RefLabel = (FluorescenceRatioLabel)readingLabel.Clone();
                    PrepareReferenceLabel(oParseState.Reader, readingAction, m_RefLabel);
                    // Seeds the optimization start gain after PrepareReferenceLabel has replaced a
                    // non-positive gain with the default.
                    m_iOptimizationStartGain = m_RefLabel.Gain.Gain;
                }

                // this readingaction has no master... it is a normal readingaction
                actions.Add(readingAction);
            }
            // GFactor Settings
            else if (oAction.GetType() == typeof(FluoPolGFactor))
            {
                // Settings items can appear among the actions and replace what Parse copied from
                // the script base.
                m_oGFactorSettings = oAction as FluoPolGFactor;
            }
            // Blanks Settings
            else if (oAction.GetType() == typeof(FluoPolBlanks))
            {
                m_oBlanksSettings = oAction as FluoPolBlanks;
            }
            else
            {
                messages.AddRange(base.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions));
            }

            return messages;
        }

        private FluorescenceRatioLabel ReferenceLabel
        {
            get { return m_RefLabel; }
        }

        /// <summary>
        /// Fits the reference label to the reader. Only a monochromator-based reading with more
        /// than one excitation wavelength, on a reader whose polarization lacks
        /// SupportsFPFiltersEx, takes the reader's reference wavelength as excitation filter.
        /// Readers with SupportsFPFiltersEx and single-wavelength readings keep the label's own
        /// filter.
        /// </summary>
        private void PrepareReferenceLabel(IReader reader, FluorescenceRatioReadingAction readingAction, FluorescenceRatioLabel label)
        {
            bool bIsTechno2 = false;
            IPolarization oPolarization = reader.Polarization;
            if (oPolarization != null && oPolarization.SupportsFPFiltersEx)
            {
                bIsTechno2 = true;
            }

            int reference = reader.Reading.ReferenceWavelength;
            if (readingAction.NumberOfExWavelengths > 1 && readingAction.IsMonochromatorBased(reader))
            {
                if (!bIsTechno2)
                {
                    label.ExFilter.Wavelength = reference.ToString();
                }
            }

            // A gain of zero or below falls back to the default before ParseItem reads it as the
            // optimization start value.
            if (label.Gain.Gain <= 0)
                {
                    label.Gain.Gain = FluorescenceOptimalGainMeasurement.DefaultGain;
                }
        }

        #endregion 

        #region Prepare Commands

        /// <summary>
        /// Prepare the measurement mode
        /// </summary>
        /// <param name="oState">Run state object</param>
        public override void PrepareMeasurementMode(IRunState oState)
        {
            InitiateJITPrecompiling();

            // Prepare Reader
            IMeasurement oMeasurement = oState.Reader.Measurement;
            // Mode and variables are set first. PrepareGlobalSettings then resets scan settings
            // and sends the reference label's parameters, and the reference reading is prepared
            // last when one exists.
            oMeasurement.SetMeasurementMode("FP", "TOP");

            IVariables oVariables = oState.Reader.Variables;
            oVariables.InitVariables();

            PrepareGlobalSettings(oState);

            if (HasReferenceReadingAction)
            {
                // Prepare Reference for current Cycle
                PrepareReadingAction(oState, ReferenceReadingAction);
            }
        }

        /// <summary>
        /// Prepare the global settings
        /// </summary>
        /// <param name="oState">Run state object</param>
        public override void PrepareGlobalSettings(IRunState oState)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;

            IFlash oFlash = oState.Reader.Flash;
            IReading oParam = oState.Reader.Reading;

            oMeasurement.ResetScanSettings();

            // Clearing the active reading action means the next PrepareAction or grid-position
            // call finds no active reading and prepares its reading again.
            ClearActiveReadingAction();

            if (oFlash != null)
            {
                // Reading speed comes from the reference label only when its settings are valid;
                // otherwise the flash keeps its current speed, while energy is still set to AUTO.
                if (m_RefLabel.IsSettingsValid)
                {
                    oFlash.ReadingSpeed = m_RefLabel.Settings.Rate;
                }
                oFlash.SetFlash("ENERGY", "AUTO");
            }

            PrepareReferenceSettings(oState);
        }


        /// <summary>
        /// Sends the reference label's parameters and relies on m_RefLabel having been set while
        /// parsing.
        /// </summary>
        public void PrepareReferenceSettings(IRunState oState)
        {
            FluorescenceRatioReadingAction.SendPrepareParameters(oState, m_RefLabel);
        }

        #endregion


        #region Action Execution Overrides

        public override void RunPrepare(IRunState oState, RatioReadingActionBase reading)
        {
            IMeasurement oMeasurement = oState.Reader.Measurement;

            // The well data record is queued before the prepare command, so HandlePrepareData,
            // which dequeues one record per prepare result, pairs the result with this reading and
            // its cycle text.
            EnqueueWellData(oState, reading,
                            "FLUO.PREPARE.REF", "PREPARE POSITION", 0, 0, 1, oState.Cycles.ToString(),
                            MeasurementWellData.NoAddDictionary, MeasurementWellData.NoAddInfo);

            base.RunPrepare(oState, reading);

            // Tick counts around the reference prepare are multiplied by 1000 before being stored
            // as start and length. For example, start 5000 and stop 5120 give a ticker starting at
            // 5000000 with length 120000.
            long startTickRef = TimeoutTicker.TickCount;
            oMeasurement.Prepare("REF", this);
            long stopTickRef = TimeoutTicker.TickCount;

            // ThePrepareStep
            oState.RunTickers.SetTicker(reading.GetHashCode(), "PREPARE.REF", new RunTicker((ulong)startTickRef * 1000, ((stopTickRef - startTickRef) * 1000)));

            SendMirrorPreparationNotification(oState, reading);
        }

        /// <summary>
        /// Virtual hook that reports the prepared mirror type to the MCS, with the reading ID and
        /// local time; a reader without a mirror sends nothing and records nothing.
        /// </summary>
        protected virtual void SendMirrorPreparationNotification(IRunState oState, RatioReadingActionBase reading)
        {
            IMirror mirror = oState.Reader.Mirror;
            if (mirror != null)
            {
                string strMirror = mirror.GetPrepareMirror("TYPE");
                var notification = new ActivityNotification(oState.RunGuid);
                notification.ID = reading.ID;
                notification.TimeStamp = DateTime.Now;
                notification.ActivityDictionary.Add("Mirror_Prepared", strMirror);

                // Send mirror PrepareMirror data
                McsManager.GetMcs().SendMessage(notification);

                // Only the first cycle of a stacker kinetic records the mirror in the current
                // plate settings. It stores it under the reference label name and its "Perp_"
                // name, the same naming used for Z position and gain.
                if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle == 0)
                {
                    oState.KineticState.CurrentPlateSettings.PrepareSettings.SetMirrorAt(ReferenceLabel.ScriptBase.Name, strMirror);
                    oState.KineticState.CurrentPlateSettings.PrepareSettings.SetMirrorAt("Perp_" + ReferenceLabel.ScriptBase.Name, strMirror);
                }
            }
        }
        #endregion

        #region Handle measurement data in action context
        protected override void PrepareAction(object oAction, IRunState oState, IActionList actionList)
        {
            // Fluorescence ratio readings never reach the base here. With a single measurement,
            // the reference preparation done in PrepareMeasurementMode is kept. With several, a
            // reading that is not active gets global settings, its own reading preparation and a
            // NOREF prepare.
            if (oAction.GetType() == typeof(FluorescenceRatioReadingAction))
            {
                if (IsMultiMeasurement)
                {
                    FluorescenceRatioReadingAction readingAction = oAction as FluorescenceRatioReadingAction;
                    if (!IsActiveReadingAction(readingAction))
                    {
                        PrepareGlobalSettings(oState);
                        // The NOREF prepare is issued only when PrepareReadingAction returns true.
                        if (PrepareReadingAction(oState, readingAction))
                        {
                            IMeasurement oMeasurement = oState.Reader.Measurement;
                            oMeasurement.Prepare("NOREF", this);
                        }
                    }
                }
                return;
            }
            base.PrepareAction(oAction, oState, actionList);
        }

        #endregion

        #region Overrides for Actions
        /// <summary>
        /// Both overloads create FluorescencePolarizationWellData, the type HandlePrepareData and
        /// HandleScanData cast to after dequeuing; the parameterless one uses MCSGuid.
        /// </summary>
        public override MeasurementWellData NewWellData()
        {
            return new FluorescencePolarizationWellData(MCSGuid);
        }

        public override MeasurementWellData NewWellData(Guid uid)
        {
            return new FluorescencePolarizationWellData(uid);
        }

        #endregion

        #region MoveInMeasurementRange Methods

        /// <summary>
        /// Determine if we must perform a scan in over-range 
        /// </summary>
        /// <param name="oState">Run state object</param>
        /// <param name="actionList">ActionList with selected measurement actions</param>
        /// <returns>Whether on-the-fly scanning is enabled</returns>
        public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList)
        {
            // On-the-fly scanning requires a single FluorescenceRatioReadingAction with no
            // excluded wells, no scan and one read per well. RunBeforeRangeMeasurement excludes
            // wells already measured for G-factor or blanks, so a pass with such wells is refused
            // here.
            if (actionList.Count == 1 && actionList[0].GetType() == typeof(FluorescenceRatioReadingAction))
            {
                if (oState.ExcludedWells.Count > 0)
                {
                    return false;
                }
                else
                {
                    FluorescenceRatioReadingAction oReading = actionList[0] as FluorescenceRatioReadingAction;
                    if (oReading.IsScan)
                    {
                        return false;
                    }
                    else if (oReading.IsMultipleReadsPerWell(oState))
                    {
                        return false;
                    }
                    else
                    {	// in fact this is allowed.....
                        return IsOnTheFlyScanAllowed;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a single FluorescenceRatioReadingAction with exactly one label that is a
        /// 3D scan.
        /// </summary>
        private bool Is3DScanOverRange(IRunState oState, IList actionList)
        {
            if (actionList.Count == 1 && actionList[0].GetType() == typeof(FluorescenceRatioReadingAction))
            {
                FluorescenceRatioReadingAction reading = actionList[0] as FluorescenceRatioReadingAction;
                return reading.Labels.Count == 1 && reading[0].Is3DScan;
            }
            return false;
        }

        private void Run3DMeasurementOverRange(IRunState oState, IList actionList)
        {
            throw MeasurementException.InnerExceptionWrapper(new NotImplementedException("Fluorescence 3D Scan"));
        }

        /// <summary>
        /// Run over-range, with possible on-the-fly-ness included
        /// </summary>
        /// <param name="oState">Run state object</param>
        /// <param name="actionList">ActionList with selected measurement actions</param>
        public override void RunMeasurementOverRange(IRunState oState, IActionList actionList)
        {	// This can only be a 3D scan.... 
            // might be non OTF.... so we have to check for things here. 

            if (Is3DScanOverRange(oState, actionList))
            {
                Run3DMeasurementOverRange(oState, actionList);
                return;
            }

            // Everything other than a single-label 3D scan goes through the base over-range run.
            base.RunMeasurementOverRange(oState, actionList);
        }

        /// <summary>
        /// Perform OTF at current item.
        /// </summary>
        /// <param name="oState">Run state object</param>
        /// <param name="oAction">Current action</param>
        /// <param name="item">Grid path item</param>
        /// <param name="actionList">ActionList with selected measurement actions</param>
        public override void RunActionOverGridPosition(IRunState oState, object oAction, GridPathItem item, IActionList actionList)
        {
            // Grid runs of a fluorescence ratio reading are handled here and end in RunScan; other
            // actions go to the base.
            if (oAction.GetType() == typeof(FluorescenceRatioReadingAction))
            {
                FluorescenceRatioReadingAction readingAction = oAction as FluorescenceRatioReadingAction;

                IMovementReader oMovement = oState.Reader.Movement;
                IMeasurement oMeasurement = oState.Reader.Measurement;

                // With several readings, a newly active reading is prepared as in PrepareAction,
                // and after the NOREF prepare the plate moves to the item's start position. With a
                // single reading, only a plate that is out is moved back before scanning.
                if (IsMultiMeasurement)
                {
                    if (!IsActiveReadingAction(readingAction))
                    {
                        PrepareGlobalSettings(oState);
                        if (PrepareReadingAction(oState, readingAction))
                        {
                            oMeasurement.Prepare("NOREF", this);
                            oMovement.MoveToAbsolute("MTP","X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                        }
                    }
                }
                else if (oMovement.IsPlateOut())
                {
                    // we need to move back into the normal position
                    oMovement.MoveToAbsolute("MTP", "X", item.From.CoordinateX, "Y", item.From.CoordinateY);
                }

                RunScan(oState, readingAction, item);
                return;
            }
            base.RunActionOverGridPosition(oState, oAction, item, actionList);
        }

        protected override void RunActionListMeasurement(IRunState oState, IActionList actionList)
        {
            base.RunActionListMeasurement(oState, actionList);

            // After each action-list pass with automatic gain, the collected per-well maxima
            // decide whether to lower the gain. DetermineAutoGainRange must run before SetNewGain,
            // because SetNewGain branches on the range it picks.
            if (m_bAutomaticGain && IsGainDecreaseRequired())
            {
                DetermineAutoGainRange();
                SetNewGain(oState);
            }
        }

        /// <summary>
        /// Picks one well as gain range. Among valid values above 15000, the one closest above
        /// wins: A1=20000, B1=16000, C1=8000 gives "B1:B1". If none exceeds 15000, the first
        /// enumerated value above 5000 is used. Its large sentinel dMin lets any later value above
        /// 15000 replace it. NaN values are skipped.
        /// </summary>
        private void DetermineAutoGainRange()
        {
            double dMin = Double.PositiveInfinity;


            foreach (KeyValuePair<string, double> kvp in m_oAutomaticGainValues)
            {
                if (!double.IsNaN(kvp.Value))
                {
                    if (kvp.Value > 15000)
                    {
                        if (kvp.Value - 15000 < dMin)
                        {
                            m_sAutomaticGainRange = kvp.Key + ":" + kvp.Key;
                            dMin = kvp.Value - 15000;
                        }
                    }
                    else if (kvp.Value > 5000 && Double.IsPositiveInfinity(dMin))
                    {
                        m_sAutomaticGainRange = kvp.Key + ":" + kvp.Key;
                        dMin = 999999999;
                    }
                }
            }

            // No value above 5000 leaves dMin infinite; the empty range then makes SetNewGain
            // lower the gain for all wells directly on the reader.
            if (Double.IsPositiveInfinity(dMin))
            {
                m_sAutomaticGainRange = "";    // decreasing gain for all wells
            }
        }

        /// <summary>
        /// Returns true as soon as any well holds NaN, the mark HandleScanData leaves for a failed
        /// validation; otherwise it judges the largest stored value.
        /// </summary>
        private bool IsGainDecreaseRequired()
        {
            double dCurrentMaxValue = 0;

            foreach (double dValue in m_oAutomaticGainValues.Values)
            {
                if (!double.IsNaN(dValue))
                {
                    dCurrentMaxValue = Math.Max(dCurrentMaxValue, dValue);
                }
                else
                {
                    return true;    // remeasure the plate
                }
            }

            // When StartAutoGainCycle found no earlier maximum, only the current maximum counts:
            // 41000 asks for a decrease, 39000 does not.
            if (m_dOldMaxValue == 0) // first time only
            {
                if (dCurrentMaxValue > 40000) // upper limit of firmware
                {
                    return true;
                }
            }
            else
            {
                // Otherwise growth since the previous maximum is projected four steps ahead. Old
                // 30000 and current 35000 give 35000 + 5000*4 = 55000, above 45000, so the gain
                // drops. Old 34000 and current 35000 give 39000 and keep it.
                if (dCurrentMaxValue + (dCurrentMaxValue - m_dOldMaxValue) * 4 > 45000) // upper limit of firmware
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lowers the reference reading's gain and multiplies the running gain factor by this
        /// step's factor. HandleScanData uses that factor to scale later signals so they stay
        /// comparable with readings taken at the earlier gain.
        /// </summary>
        private void SetNewGain(IRunState oState)
        {
            double dCurrentGain = ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain;
            // For a single-well range, the gain drops to four fifths and GetGainFactor derives the
            // factor from that well and the old and new gain; for example, gain 100 becomes 80.
            double dNewGain = Math.Max(1, dCurrentGain * 4 / 5);
            double dNewFactor = 5;

            // For an empty range, the gain drops to two thirds with a fixed factor of 20; 100
            // becomes 66 after truncation. Math.Max keeps the gain at 1 or more, so gain 1 stays
            // 1.
            if (string.IsNullOrEmpty(m_sAutomaticGainRange))
            {
                dNewGain = Math.Max(1, dCurrentGain * 2 / 3);
                dNewFactor = 20;
            }
            else
            {
                dNewFactor = new FluorescenceAutomaticGain().GetGainFactor(oState, ReferenceReadingAction as FluorescenceRatioReadingAction, (int)dCurrentGain, (int)dNewGain, m_sAutomaticGainRange);
            }

            // m_dGainFactor accumulates across steps, so two steps of 5 give 25. m_dNewFactor
            // keeps only this step's factor for StartAutoGainCycle.
            m_dGainFactor *= dNewFactor;
            m_dNewFactor = dNewFactor;

            ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain = (int)dNewGain;
            // Only the first two labels of the reference reading receive the new gain.
            if (ReferenceReadingAction.Labels.Count > 1)
            {
                ((IFluorescenceRatioLabel)ReferenceReadingAction[1]).Gain.Gain = (int)dNewGain;
            }
            // Counts gain decreases since cycle 0; HandleScanData writes it into scan well data as
            // SCAN.HEADER.GAIN.INDEX.
            m_iGainIndex++;

            // For an empty range, the new gain is sent to the reader for each label index of the
            // reference reading, followed by a NOREF prepare. For a single-well range, the reader
            // is not updated here.
            if (string.IsNullOrEmpty(m_sAutomaticGainRange))
            {
                for (int i = ((FluorescenceRatioReadingAction)ReferenceReadingAction).NumberOfLabels, j = 0; j < i; j++)
                {
                    oState.Reader.Gain.SetMeasurementGain(j, "VALUE", (int)dNewGain);
                }
                oState.Reader.Measurement.Prepare("NOREF", this);
            }
        }
        #endregion

        #region Measurement Actions Overrides

        /// <summary>
        /// Runs the optimal Z measurement when the reader has a "Z" entry under "FIL", then copies
        /// the first reference label's Z position into m_RefLabel. Returns false after terminating
        /// the run when the measurement is in Z-position-only mode. Returns true otherwise, or when
        /// there is no position interface.
        /// </summary>
        private bool RunOptimizeZPositionBeforeMeasurement(IRunState oState)
        {
            IPosition oPosition = oState.Reader.Position;
            if(oPosition == null)
            {
                return true;
            }

            var zPositionRange = oPosition.GetPositions("FIL");
            
            if (zPositionRange.Exists("Z"))
            {
                Logging.Info("RUN OptimalZ before Measurement");

                MeasurementFluoPol parent = ScriptBase;
                // Actions are published to the run state, the well data queue is emptied and the
                // reader prepared before the Z measurement starts; its minimum Z is the usable
                // height of the active sample case.
                oState.MeasurementActions = Actions;

                ClearWellDataQueue();
                PrepareMeasurementMode(oState);
                int bottomDistance = SampleCaseAction.GetUsableHeight(oState.ActiveSampleCase);
                
                var measAction = new FluorescenceOptimalZMeasurement();
                measAction.MinZPosition = bottomDistance;
                measAction.RunOptimalZMeasurement(oState, m_Actions);
                if (ReferenceReadingAction!=null && ReferenceReadingAction.Labels.Count > 0)
                {
                    FluorescenceRatioLabel readingLabel = ReferenceReadingAction[0] as FluorescenceRatioLabel;
                    m_RefLabel.ZPosition = readingLabel.ZPosition.Clone();
					// Only in the first stacker-kinetic cycle is the found Z stored in the plate
					// settings, under the label's "Perp_" name.
					if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle == 0)
					{	// never touch the original plate settings in a Multi-Cycle-Kinetic
						oState.KineticState.CurrentPlateSettings.PrepareSettings.SetZPositionAt("Perp_" + readingLabel.Name, readingLabel.ZPosition.ZPosition.Value);
					}
                }
                // The gain the Z measurement ended with becomes the start gain of the following
                // gain optimization.
                m_iOptimizationStartGain = measAction.CurrentGain;
                if (measAction.ZPositionOnlyMode)
                {
                    RunTerminate(oState);
                    return false;
                }
            }
            else
            {
                // Without a Z axis the reference label carries no Z position.
                m_RefLabel.ZPosition = null;
            }
            return true;
        }

        
        /// <summary>
        /// Runs the optimal gain measurement from m_iOptimizationStartGain, then gives the
        /// reference label the lowest gain across the reference reading's labels; labels at 120 and
        /// 95 give 95. It returns true on every path, including a reader without a gain interface,
        /// where nothing runs.
        /// </summary>
        private bool RunOptimizeGainBeforeMeasurement(IRunState oState)
        {
            IGain oGain = oState.Reader.Gain;
            if(oGain == null)
            {
                return true;
            }

			Logging.Info("PREPARE Optimal Gain Measurement");
			
			MeasurementFluoPol parent = ScriptBase;
			oState.MeasurementActions = Actions;

			ClearWellDataQueue();

			if (ReferenceReadingAction != null && ReferenceReadingAction.Labels.Count > 0)
			{
                // A gain that is not GIVEN starts the optimization from the current start gain by
                // writing it into the measuring label; a GIVEN gain becomes the start gain
                // instead.
                if (m_RefLabel.Gain.Mode != GainMode.GIVEN)
                {
                    FluorescenceRatioLabel readingLabel = ReferenceReadingAction[0] as FluorescenceRatioLabel;
                    readingLabel.Gain.Gain = m_iOptimizationStartGain;
                }
                else
                {
                    m_iOptimizationStartGain = m_RefLabel.Gain.Gain;
                }
			}
            m_RefLabel.Gain.Gain = m_iOptimizationStartGain;

			PrepareMeasurementMode(oState);

            SampleCaseRange OGMRange = null;
            FluorescenceOptimalGainMeasurement measAction = new FluorescenceOptimalGainMeasurement(OGMRange);            
            measAction.StartGain = m_iOptimizationStartGain;
            measAction.RunOptimalGainMeasurement(oState, m_Actions);
            if (ReferenceReadingAction != null && ReferenceReadingAction.Labels.Count > 0)
            {
				FluorescenceRatioLabel readingLabel = ReferenceReadingAction[0] as FluorescenceRatioLabel;
                int iMinGain = readingLabel.Gain.Gain;

                // The foreach casts each label to FluorescenceRatioLabel, so the reference reading
                // must hold only such labels or the cast throws.
                foreach (FluorescenceRatioLabel label in ReferenceReadingAction)	// there might be more than one 
                {
                    if (iMinGain > label.Gain.Gain)
                    {
                        iMinGain = label.Gain.Gain;
                    }
                }
                m_RefLabel.Gain.Gain = iMinGain;
				
				// In the first stacker-kinetic cycle, the first label's gain (not the minimum) is
				// recorded under its "Perp_" name.
				if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle == 0)
				{	// never touch the original plate settings in a Multi-Cycle-Kinetic
					oState.KineticState.CurrentPlateSettings.PrepareSettings.SetGainAt("Perp_" + readingLabel.Name, readingLabel.Gain.Gain);
				}
			}
			return true;
        }



        /// <summary>
        /// Carry out all checks that are required before the measurement
        /// </summary>
        /// <param name="oState">Run state object</param>
        /// <returns>Whether to continue or not</returns>
        protected override bool RunBeforeMeasurement(IRunState oState)
        {
            Logging.Info("CHECKS before Fluorescence Measurement");
            IChecking oChecking = oState.Reader.Checking;
            oChecking.DefaultChecksBeforeMeasurement("FP", "TOP");


            // The range loop counter and cached scan dictionaries are reset for each measurement,
            // so HandleScanData cannot pair a new label with one left from an earlier run.
            m_iRangeMeasurementLoop = 0;

            m_collectedDataArrays.Clear();

			// Stacker runs treat cycle 0 and later cycles differently. Cycle 0 clears values that
			// are not given, so they are optimized again, and records given ones. Later cycles
			// switch the reference label to given values read back from the current plate
			// settings.
			if (oState.KineticState.RunKineticAsStackerKinetic || oState.StackerRun)
			{
				if (oState.KineticState.CurrentCycle > 0)
				{	// real Cycle after first one
					// Only a Z position not already in GivenOrFromKinetic mode is replaced, using
					// the value stored under the reference label's name.
					if (m_RefLabel.ZPosition != null && ZPositionMode.GivenOrFromKinetic != m_RefLabel.ZPosition.Mode)
					{
						m_RefLabel.ZPosition.Mode = ZPositionMode.GivenOrFromKinetic;
						m_RefLabel.ZPosition.ZPosition = oState.KineticState.CurrentPlateSettings.PrepareSettings.GetZPositionAt(m_RefLabel.ScriptBase.Name);
					}

					if (m_RefLabel.Gain.Mode != GainMode.GIVEN)
					{
						m_RefLabel.Gain.Mode = GainMode.GIVEN;
						m_RefLabel.Gain.Gain = oState.KineticState.CurrentPlateSettings.PrepareSettings.GetGainAt(m_RefLabel.ScriptBase.Name);
					}
				}
				else
				{	// prepare for the kinetic
					// Nulling Z positions that are not from kinetic and defaulting gains that are
					// not GIVEN makes the optimizations below start fresh. OriginalGain is cleared
					// so StartAutoGainCycle records the new gain.
					if (m_RefLabel.ZPosition != null && ZPositionMode.GivenOrFromKinetic != m_RefLabel.ZPosition.Mode)
					{
						m_RefLabel.ZPosition.ZPosition = null;
					}

					if (m_RefLabel.Gain.Mode != GainMode.GIVEN)
					{
						m_RefLabel.Gain.Gain = FluorescenceOptimalGainMeasurement.DefaultGain;
					}
					m_RefLabel.Gain.OriginalGain = 0;

					if (ReferenceReadingAction != null)
					{
						FluorescenceRatioReadingAction reading = ReferenceReadingAction as FluorescenceRatioReadingAction;
						// The script's reading labels get the same reset. Their given Z positions
						// and gains are written under both the label name and its "Perp_" name,
						// where later cycles read them back.
						foreach (ReadingLabel label in reading.ScriptBase.ReadingLabels)
						{
							if (label.ZPosition!=null)
							{
								if (label.ZPosition.Mode!= ZPositionMode.GivenOrFromKinetic)
								{
									label.ZPosition.ZPosition = null;
								}
								else
								{
									oState.KineticState.CurrentPlateSettings.PrepareSettings.SetZPositionAt(label.Name, label.ZPosition.ZPosition.Value);
									oState.KineticState.CurrentPlateSettings.PrepareSettings.SetZPositionAt("Perp_" + label.Name, label.ZPosition.ZPosition.Value);
								}
							}

							if (label.Gain.Mode != GainMode.GIVEN)
							{
								label.Gain.Gain = FluorescenceOptimalGainMeasurement.DefaultGain;
							}
							else
							{
								oState.KineticState.CurrentPlateSettings.PrepareSettings.SetGainAt(label.Name, label.Gain.Gain);
								oState.KineticState.CurrentPlateSettings.PrepareSettings.SetGainAt("Perp_" + label.Name, label.Gain.Gain);
							}
							label.Gain.OriginalGain = 0;
						}
					}
					m_iOptimizationStartGain = FluorescenceOptimalGainMeasurement.DefaultGain;
				}
			}


            // Z optimization runs only when the reader has a position interface with a "Z" entry
            // under "FIL"; in every other case the reference label drops its Z position. A false
            // result from it stops the measurement.
            IPosition oPosition = oState.Reader.Position;
            if (oPosition != null)
            {
                var zPositionRange = oPosition.GetPositions("FIL");
                if (zPositionRange.Exists("Z"))
                {
                    if (!RunOptimizeZPositionBeforeMeasurement(oState))
                    {
                        return false;
                    }
                }
                else
                {
                    m_RefLabel.ZPosition = null;
                }
            }
            else
            {
                m_RefLabel.ZPosition = null;
            }

            // From the second stacker-kinetic cycle on, the reference gain is forced to GIVEN, so
            // the gain optimization below starts from the stored gain instead of writing its start
            // gain into the measuring label.
            if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle > 0)
            {
                m_RefLabel.Gain.Mode = GainMode.GIVEN;
            }

            IGain oGain = oState.Reader.Gain;
            if (oGain != null)
            {
                if (!RunOptimizeGainBeforeMeasurement(oState))
                {
                    return false;
                }
            }
            else
            {
                m_RefLabel.Gain = null;
            }

            return true;
        }

        /// <summary>
        /// Carry out all checks that are required after the measurement
        /// </summary>
        /// <param name="oState">Run state object</param>
        protected override void RunAfterMeasurement(IRunState oState)
        {
            // In a stacker kinetic the after-measurement checks run only once, after the last
            // cycle.
            if (oState.KineticState.RunKineticAsStackerKinetic && !oState.KineticState.IsLastCycle)
            {
                return;
            }
            
            Logging.Info("CHECKS after Fluorescence Measurement");
            IChecking oChecking = oState.Reader.Checking;
            oChecking.DefaultChecksAfterMeasurement("FP", "TOP");
            
        }

        /// <summary>
        /// Only restores the reader's log level once preparation is done.
        /// </summary>
        protected override void RunAfterPrepareMeasurement(IRunState oState, IActionList actions)
        {
            ResetLogLevel(oState.Reader);
        }

		/// <summary>
		/// True when neither the blank settings nor the G-factor blanks define ranges, or when both
		/// lists have the same count and the same range texts in the same order. The comparison is
		/// positional, so [A1:A3, B1:B3] against [B1:B3, A1:A3] is false. It decides whether blank
		/// means can be copied from the G-factor run.
		/// </summary>
		private bool IsMeasBlankRangeEqualGFactorBlankRange
		{
			get
			{
				Collection<PlateRange> MeasBlanks = m_oBlanksSettings != null ? m_oBlanksSettings.Ranges : null;
				Collection<PlateRange> GFactorBlanks = (m_oGFactorSettings != null  && m_oGFactorSettings.Blanks != null) ? m_oGFactorSettings.Blanks.Ranges : null;
				if (MeasBlanks == null && GFactorBlanks == null)
				{
					return true;
				}
				if (MeasBlanks != GFactorBlanks && MeasBlanks != null && GFactorBlanks != null)
				{
					if (MeasBlanks.Count == GFactorBlanks.Count)
					{
						for (int i = 0; i < MeasBlanks.Count; i++)
						{
							if (MeasBlanks[i].Range.ToString() != GFactorBlanks[i].Range.ToString())
							{
								return false;
							}
						}							
						 return true;
					 }
				}
				return false;
			}
		}


        /// <summary>
        /// Walks up the Parent chain from the list's first action until an action of exactly the
        /// searched type is found. Returns null when the chain ends, when a parent is not an
        /// Action, or when the first entry is not an Action.
        /// </summary>
        private Action SearchParentType(IActionList actionList, Type searchForType)
        {
            Action parentForMeasurement = actionList[0] as Action;
            while (parentForMeasurement != null && parentForMeasurement.GetType() != searchForType)
            {
                if (parentForMeasurement.Parent != null)
                {
                    parentForMeasurement = parentForMeasurement.Parent as Action;
                }
                else
                {
                    parentForMeasurement = null;
                }
            }
            return parentForMeasurement;
        }

        /// <summary>
        /// Carry out all checks that are required before the range measurement
        /// </summary>
        /// <param name="oState">Run state object</param>
        /// <param name="actionList">ActionList with selected measurement actions</param>
        /// <returns>Whether to continue or not</returns>
        protected override bool RunBeforeRangeMeasurement(IRunState oState, IActionList actionList)
        {
            // Incremented first, so the loop number handed on below is 1 in the first range pass.
            m_iRangeMeasurementLoop++;

            // The innermost cycle action, if any, is told about the scan before the G-factor work
            // starts.
            if (oState.Cycles.Count > 0)
            {
                ICycleAction ca = oState.Cycles.Peek();
                ca.OnRunScanRatioReading(oState, null, null);
            }
            // The reader's polarization interface is cached here for HandleScanData, which sets
            // blanks and computes polarization through it.
            Polarization = oState.Reader.Polarization;

            bool doContinue = base.RunBeforeRangeMeasurement(oState, actionList);
            bool bHasGFactorRange = false;

            // A range pass counts as first cycle when no cycle action is active or the innermost
            // one reports its first loop.
            bool isFirstCycle = oState.Cycles.Count == 0 || oState.Cycles.Peek().IsFirstLoop;

            bool bBlanksSavingAllowed = true;

            // Pre-measured positions and blank means start empty in each range pass, so the Add
            // calls below cannot collide with keys from an earlier pass.
            PreMeasuredPositions.Clear();
			m_dictBlankMeanValues = new Dictionary<string, double>();

            // A mode other than GIVEN, MEASURE or MEASURE_REFERENCE throws; GIVEN needs Factor to
            // hold a value, since Value is read directly.
            switch (m_oGFactorSettings.Mode)
            {
                case GFactorMode.GIVEN:
                    Polarization.SetGFactor(m_oGFactorSettings.Factor.Value);
                    break;

                case GFactorMode.MEASURE:
                case GFactorMode.MEASURE_REFERENCE:

                    Trace.WriteLine("Polarization GFactor Measurement");

                    // The G-factor measurement object is built once per kinetic cycle, because
                    // TerminateKineticCycle clears it. Its saving option is fixed when it is
                    // built: DontSaveGFactor in the first cycle, SaveGFactor later.
                    if (m_GFactorMeasurement == null)
                    {
                        m_GFactorMeasurement = new FluorescencePolarizationGFactorMeasurement(ScriptBase, ReferenceReadingAction, m_oGFactorSettings.References, m_oGFactorSettings.Blanks, m_oGFactorSettings.PolarizationValue);
                        m_GFactorSavingOption = isFirstCycle ? FluorescencePolarizationGFactorMeasurement.SavingOption.DontSaveGFactor : FluorescencePolarizationGFactorMeasurement.SavingOption.SaveGFactor;
                    }

                    // The G-factor is measured on the nearest WellwiseAction ancestor of the first
                    // action, wrapped in a fresh one-item list.
                    Action actionForMeasurement = SearchParentType(actionList, typeof(WellwiseAction));

                    IActionList actionListForMeasurement = new ActionList();
                    actionListForMeasurement.Add(actionForMeasurement);

                    m_GFactorMeasurement.MeasurementLabelLoop = m_iRangeMeasurementLoop;
                    m_GFactorMeasurement.RunGFactorMeasurement(oState, m_oGFactorSettings.Mode, actionListForMeasurement, m_GFactorSavingOption);

						// With DontSaveGFactor, the measured factor replaces the factor in the
						// settings and is set on the reader's polarization before the main pass.
						if (m_GFactorSavingOption == FluorescencePolarizationGFactorMeasurement.SavingOption.DontSaveGFactor)
						{
							m_oGFactorSettings.Factor = m_GFactorMeasurement.GFactor;
							Polarization.SetGFactor(m_oGFactorSettings.Factor.Value);
						}

						// Blank means from the G-factor run are kept under their own keys;
						// HandleScanData uses them for wells measured as G-factor reference or
						// blank.
						if (m_GFactorMeasurement.HasValue("GFACTOR.BLANK.PAR.MEAN"))
						{
							m_dictBlankMeanValues.Add("GFACTOR.BLANK.PAR.MEAN", m_GFactorMeasurement.GetValue("GFACTOR.BLANK.PAR.MEAN"));
						}
						if (m_GFactorMeasurement.HasValue("GFACTOR.BLANK.PERP.MEAN"))
						{
							m_dictBlankMeanValues.Add("GFACTOR.BLANK.PERP.MEAN", m_GFactorMeasurement.GetValue("GFACTOR.BLANK.PERP.MEAN"));
						}
					
						// Wells measured for the G-factor are excluded from the main pass and
						// recorded as pre-measured, which also makes
						// IsOnTheFlyScanOverRangeAllowed refuse on-the-fly scanning.
						oState.ExcludedWells.Set(m_GFactorMeasurement.MeasuredWells);
						PreMeasuredPositions.Set(m_GFactorMeasurement.MeasuredWells);

						m_dictPreGFactorReferencePositions = new WellObjectDictionary();

                    foreach (KeyValuePair<string, object> kvp in m_GFactorMeasurement.MeasuredWells)
                    {
                        if (kvp.Value.ToString() == "GFACTOR.REFERENCE")
                        {
                            m_dictPreGFactorReferencePositions.Add(kvp.Key, kvp.Value);
                        }
                    }

					// Each pre-measured well's scan data is replayed once: a record is queued,
					// then HandleScanData dequeues it. The "__SCANDATA_HANDLED" marker stops later
					// range passes from sending it again. The part of the key before the first ':'
					// is the well looked up in PreMeasuredPositions.
					foreach (KeyValuePair<string, GFactorCalibrationWellData> kvp in m_GFactorMeasurement.MeasuredWellData)
					{
						if (!kvp.Value.AddInfoDictionary.ContainsKey("__SCANDATA_HANDLED"))
						{	// Handle ScanData AND SEND IT AT THE END al the Pre-gfactor mess
							string[] KeyStr = kvp.Key.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

							object oLabelObject;
							if (PreMeasuredPositions.TryGetValue(KeyStr[0], out oLabelObject))
							{
								string sLabel = (string)oLabelObject;	
								if (sLabel.Contains("GFACTOR.REFERENCE") || sLabel.Contains("GFACTOR.BLANK") )
								{
									EnqueueWellData(oState, kvp.Value.ReadingAction,
														sLabel,
														kvp.Value.WellIdentifier, (int)kvp.Value.Row, (int)kvp.Value.Col, (int)kvp.Value.MeasurementNumber, kvp.Value.CycleInfo,
														MeasurementWellData.NoAddDictionary, MeasurementWellData.NoAddInfo);

 									Dictionary<string, object> dictScanData = kvp.Value.DataDictionary["SCAN.GFACTOR.INSTRUMENT.DATA"] as Dictionary<string, object>;
									
									HandleScanData(dictScanData);
								}
							}
							
							kvp.Value.AddInfoDictionary.Add("__SCANDATA_HANDLED", true);
						}
					}

                    // MEASURE_REFERENCE only measures the reference: it stops the main pass for
                    // this range, and the check below skips all blank handling.
                    bHasGFactorRange = true;
                    doContinue = (m_oGFactorSettings.Mode != GFactorMode.MEASURE_REFERENCE);
                    break;

                default:
                    throw MeasurementException.ParameterOutOfRange("GFactor.Mode");
            }

            // Blank Measurement must be after GFactor Measurement because the pre-measurement could be the same wells, but should be ignored now...
            if (m_oGFactorSettings.Mode != GFactorMode.MEASURE_REFERENCE)
            {	// For the reference mode, the blank mode has no meaning. It can be ignored
                // With blank settings, matching ranges and a G-factor run in this pass, the
                // G-factor blank means are reused as measurement blank means. Otherwise the blanks
                // are measured separately over the blank settings' ranges.
                if (m_oBlanksSettings != null && bBlanksSavingAllowed != false)
                {
                    if (IsMeasBlankRangeEqualGFactorBlankRange && bHasGFactorRange != false)
                    {	// Just Copy and search in GFactor results
						if (m_dictBlankMeanValues.ContainsKey("GFACTOR.BLANK.PAR.MEAN"))
						{
							m_dictBlankMeanValues.Add("MEAS.BLANK.PAR.MEAN", m_dictBlankMeanValues["GFACTOR.BLANK.PAR.MEAN"]);
						}
						if (m_dictBlankMeanValues.ContainsKey("GFACTOR.BLANK.PERP.MEAN"))
						{
							m_dictBlankMeanValues.Add("MEAS.BLANK.PERP.MEAN", m_dictBlankMeanValues["GFACTOR.BLANK.PERP.MEAN"]);
                        }
                    }
                    else
                    {   // Measure the blanks separately
                        // Built once per kinetic cycle with the G-factor references and blanks,
                        // but run only over m_oBlanksSettings.Ranges under the MEAS.BLANK label.
                        if (m_BlankMeasurement == null)
                        {
                            m_BlankMeasurement = new FluorescencePolarizationGFactorMeasurement(ScriptBase, ReferenceReadingAction, m_oGFactorSettings.References, m_oGFactorSettings.Blanks,  m_oGFactorSettings.PolarizationValue);
                        }
                        m_BlankMeasurement.MeasurementLabelLoop = m_iRangeMeasurementLoop;
						m_BlankMeasurement.RunMeasurementOverRange(oState, m_oBlanksSettings.Ranges, "MEAS.BLANK", actionList);

                        // Blank wells are excluded and recorded as pre-measured like the G-factor
                        // wells, and their scan data is replayed once in the loop below.
                        oState.ExcludedWells.Set(m_BlankMeasurement.MeasuredWells);
                        PreMeasuredPositions.Set(m_BlankMeasurement.MeasuredWells);

						if (m_BlankMeasurement.HasValue("MEAS.BLANK.PAR.MEAN"))
						{
							m_dictBlankMeanValues.Add("MEAS.BLANK.PAR.MEAN", 0);
							m_dictBlankMeanValues["MEAS.BLANK.PAR.MEAN"] = m_BlankMeasurement.GetValue("MEAS.BLANK.PAR.MEAN");
						}
						if (m_BlankMeasurement.HasValue("MEAS.BLANK.PERP.MEAN"))
						{
							m_dictBlankMeanValues.Add("MEAS.BLANK.PERP.MEAN", 0);
							m_dictBlankMeanValues["MEAS.BLANK.PERP.MEAN"] = m_BlankMeasurement.GetValue("MEAS.BLANK.PERP.MEAN");
                        }

						foreach (KeyValuePair<string, GFactorCalibrationWellData> kvp in m_BlankMeasurement.MeasuredWellData)
						{
							if (!kvp.Value.AddInfoDictionary.ContainsKey("__SCANDATA_HANDLED"))
							{	// Handle ScanData AND SEND IT AT THE END al the Pre-gfactor mess
								string[] KeyStr = kvp.Key.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

								object oLabelObject;
								if (PreMeasuredPositions.TryGetValue(KeyStr[0], out oLabelObject))
								{
									string sLabel = (string)oLabelObject;
									if (sLabel.Contains("MEAS.BLANK"))
									{
										EnqueueWellData(oState, kvp.Value.ReadingAction,
														sLabel,
														kvp.Value.WellIdentifier, (int)kvp.Value.Row, (int)kvp.Value.Col, (int)kvp.Value.MeasurementNumber, kvp.Value.CycleInfo,
														MeasurementWellData.NoAddDictionary, MeasurementWellData.NoAddInfo);

										Dictionary<string, object> dictScanData = kvp.Value.DataDictionary["SCAN.GFACTOR.INSTRUMENT.DATA"] as Dictionary<string, object>;

										HandleScanData(dictScanData);
									}
								}

								kvp.Value.AddInfoDictionary.Add("__SCANDATA_HANDLED", true);
							}
						}
					}
				}
				else
				{   // No blank measurement -> values undefined
					// Without blank settings, both measurement blank means are 0, so
					// HandleScanData sets zero blanks on the polarization for ordinary wells.
					m_dictBlankMeanValues.Add("MEAS.BLANK.PAR.MEAN", 0);
					m_dictBlankMeanValues.Add("MEAS.BLANK.PERP.MEAN", 0);
				}
			}

            // Clearing the active reading action makes the main pass prepare its reading again
            // after the G-factor and blank runs have used the reader.
            ClearActiveReadingAction();

            return doContinue;
        }


        /// <summary>
        /// Carry out all checks that are required after the range measurement
        /// </summary>
        /// <param name="oState">Run state object</param>
        /// <param name="actionList">ActionList with selected measurement actions</param>
        protected override void RunAfterRangeMeasurement(IRunState oState, IActionList actionList)
        {
            // Excluded wells apply only to the range pass that measured them.
            oState.ExcludedWells.Clear();
        }


        /// <summary>
        /// Handle incoming prepare data
        /// </summary>
        /// <param name="data">Prepare data</param>
        public override void HandlePrepareData(object data)
        {
            // Pairs a prepare result with the next queued FluorescencePolarizationWellData. The
            // data must be a Dictionary<string, object>, and each count entry must be an int[],
            // since they are cast directly.
            Dictionary<string, object> hashTable = data as Dictionary<string, object>;

            FluorescencePolarizationWellData wellData = (FluorescencePolarizationWellData)DequeueWellData();

            object oValue;

            // Each optional instrument entry is copied without the FLUO. prefix, and gain counts
            // take a .VALUE suffix; FLUO.PREPARE.MEASDARK.COUNTS becomes PREPARE.MEASDARK.COUNTS.
            // Dictionary.Add throws if the well data already holds the key.
            if (hashTable.TryGetValue("FLUO.PREPARE.MEASGAIN.COUNTS", out oValue))
            {
                int[] values = (int[])oValue;
                Logging.InfoDump("Prepare MeasGain Value : ", values, 0, values.Length, DumpType.Decimal, 12);
                wellData.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", values);
            }

            if (hashTable.TryGetValue("FLUO.PREPARE.MEASDARK.COUNTS", out oValue))
            {
                int[] values = (int[])oValue;
                Logging.InfoDump("Prepare MeasDark Counts : ", values, 0, values.Length, DumpType.Decimal, 12);
                wellData.DataDictionary.Add("PREPARE.MEASDARK.COUNTS", values);
            }

			if (hashTable.TryGetValue("FLUO.PREPARE.MEASDARK_X.COUNTS", out oValue))
			{
				int[] values = (int[])oValue;
				Logging.InfoDump("Prepare MeasDarkX Counts : ", values, 0, values.Length, DumpType.Decimal, 12);
				wellData.DataDictionary.Add("PREPARE.MEASDARK_X.COUNTS", values);
			}

			if (hashTable.TryGetValue("FLUO.PREPARE.MEASDARK_Y.COUNTS", out oValue))
			{
				int[] values = (int[])oValue;
				Logging.InfoDump("Prepare MeasDark Counts : ", values, 0, values.Length, DumpType.Decimal, 12);
				wellData.DataDictionary.Add("PREPARE.MEASDARK_Y.COUNTS", values);
			}

			if (hashTable.TryGetValue("FLUO.PREPARE.REFGAIN.COUNTS", out oValue))
			{
				int[] values = (int[])oValue;
				Logging.InfoDump("Prepare RefGain Counts : ", values, 0, values.Length, DumpType.Decimal, 12);
				wellData.DataDictionary.Add("PREPARE.REFGAIN.VALUE", values);
			}

			if (hashTable.TryGetValue("FLUO.PREPARE.REFDARK.COUNTS", out oValue))
			{
				int[] values = (int[])oValue;
				Logging.InfoDump("Prepare RefDark Counts : ", values, 0, values.Length, DumpType.Decimal, 12);
				wellData.DataDictionary.Add("PREPARE.REFDARK.COUNTS", values);
			}
			if (hashTable.TryGetValue("FLUO.PREPARE.REFBRIGHT.COUNTS", out oValue))
			{
				int[] values = (int[])oValue;
				Logging.InfoDump("Prepare RefBright Counts : ", values, 0, values.Length, DumpType.Decimal, 12);
				wellData.DataDictionary.Add("PREPARE.REFBRIGHT.COUNTS", values);
			}

            // The first ticker entry times 1000 is stored for the reading and active well, e.g. 42
            // becomes 42000; without tickers the current tick count is used.
            if (hashTable.TryGetValue("FLUO.PREPARE.TICKER", out oValue))
            {
                int[] iTickers = (int[])oValue;
                Logging.InfoDump("Prepare Tickers : ", iTickers, 0, iTickers.Length, DumpType.Decimal, 12);
                wellData.DataDictionary.Add("PREPARE.TICKER", iTickers);
                wellData.RunState.RunTickers.SetTicker(wellData.ReadingAction.ID, wellData.RunState.ActiveWellName, new RunTicker((ulong)(iTickers[0]) * 1000ul));
            }
            else
            {
                wellData.RunState.RunTickers.SetTicker(wellData.ReadingAction.ID, wellData.RunState.ActiveWellName, RunTickerBase.TickCount);
            }

            // Prepare data are always marked VALID before they are sent to the MCS.
            string[] sValidation = { "VALID" };
            wellData.DataDictionary.Add("PREPARE.VALIDATION", sValidation);


			if (Logging.Log.IsDebugEnabled)
			{
				Logging.Debug("MCS Sending Prepare Well Data for: " + wellData.RunState.ActiveWellName);
			}
            McsManager.GetMcs().SendMessage(wellData);
			if (Logging.Log.IsDebugEnabled)
			{
				Logging.Debug("MCS Sending done. Return to Scan Data");
			}
        }

        public override void CleanUpQueueAfterPrepareDataHandling()
        {
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescencePolarizationAction.");
        }


        /// <summary>
        /// Handle incoming scan data
        /// </summary>
        /// <param name="data">Scan data</param>
        public override void HandleScanData(object data)
        {
            if (data == null)
            {   // THIS IS TO ENFORCE JIT PRECOMPILING
                // see string InitiateJITPrecompiling { HandleScanData(null); }
                // normally.. there are no nulls any more
                return;
            }

            // Each scan result consumes one queued well data record, or two for a one-label FP
            // packet without precalculation, so the queue must hold records in the order the
            // results arrive.
            Dictionary<string, object> hashTable = data as Dictionary<string, object>;

            FluorescencePolarizationWellData wellData = (FluorescencePolarizationWellData)DequeueWellData();
            string sScanName = wellData.DataName;
            // The system tick is stamped before parsing; the cycle text is logged as "no" when
            // empty.
            wellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);
            string sIdentifierForLogging = String.Format("SCAN for Well={0} Row={1}/Col={2}  MeasNr={3} Cycle={4}", wellData.WellIdentifier, wellData.Row, wellData.Col, wellData.MeasurementNumber, wellData.CycleInfo.Length>0? wellData.CycleInfo : "no");
            Logging.Info(sIdentifierForLogging);
			
            int[] piMirPos          = null;
            int[] piMirRefPos       = null;
            int   iWaveLengthNumber = -1;
			int   iGainNumber       = -1;
			int	  iDataLength		= -1;

            bool bScanWasCancelled  = false;

            string sLabel = "";
            string sWellIdentifier = wellData.WellIdentifier;

            // The ONELABELFP header decides whether one packet carries a single label or both;
            // FPPRECALC stays -1 when absent.
            bool bOneLabelFP = false;
            if (hashTable.TryGetValue("FLUO.SCAN.HEADER.ONELABELFP", out object oValue))
            {
                bOneLabelFP = (bool)oValue;
            }

            int iPreCalculation = -1;
            if (hashTable.TryGetValue("FLUO.SCAN.HEADER.FPPRECALC", out oValue))
            {
                iPreCalculation = (int)oValue;
            }

            // Two-label path: the header handler yields this packet's label, then signal,
            // calibration and value data go into the well data, and validation reports whether the
            // scan was cancelled.
            if (!bOneLabelFP)
            {
                HandleFluorescencePolarizationScanData handler = new HandleFluorescencePolarizationScanData(wellData, hashTable, Logging, m_iRangeMeasurementLoop);

                handler.HandleFPScanDataHeader(out iWaveLengthNumber, out iGainNumber, out iDataLength, out sLabel);
                handler.HandleFPScanSignalData(iWaveLengthNumber, out piMirPos, out piMirRefPos, out int[] piMirWellRefRaw);
                handler.HandleFPScanCalibration();
                handler.HandleFPScanDataValue();
                bScanWasCancelled = handler.HandleScanDataValidation();

                // With automatic gain after at least one decrease, the mean is scaled by the
                // accumulated factor, so 1200 with factor 25 becomes 30000, comparable with
                // readings at the first gain.
                if (m_bAutomaticGain && m_dGainFactor > 1 && wellData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.MEAN", out oValue))
                {
                    double dValue = (double)oValue;
                    wellData.DataDictionary["SCAN.SIGNAL.VALUE.MEAN"] = dValue * m_dGainFactor;
                }

                wellData.DataDictionary.Add("SCAN.HEADER.GAIN.INDEX", m_iGainIndex);
            }
            else
            {
                // One-label path: the packet holds both labels, and this first pass handles the
                // first one.
                HandleFluorescencePolarizationScanDataOneLabel handler = new HandleFluorescencePolarizationScanDataOneLabel(wellData, hashTable, Logging, m_iRangeMeasurementLoop);

                handler.HandleFPScanDataHeader(out iWaveLengthNumber, out iGainNumber, out iDataLength, out sLabel);
                handler.HandleFPScanSignalData(iWaveLengthNumber, out piMirPos, out piMirRefPos, out int[] piMirWellRefRaw);
                handler.HandleFPScanCalibration();
                handler.HandleFPScanDataValue();
                bScanWasCancelled = handler.HandleScanDataValidation();


					string sKeyForLogging = "";
					// Unless FPPRECALC is 2 or more, this first well data is scaled, stamped with
					// the gain index and sent right away; with 2 or more it is sent at the end
					// instead.
					if (iPreCalculation < 2)
					{
						if (Logging.Log.IsDebugEnabled)
						{
							Logging.Debug("MCS Posting Scan Well Data for: " + sWellIdentifier + System.Environment.NewLine);
						}

                        if (m_bAutomaticGain && m_dGainFactor > 1 && wellData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.MEAN", out oValue))
                        {
                            double dValue = (double)oValue;
                            wellData.DataDictionary["SCAN.SIGNAL.VALUE.MEAN"] = dValue * m_dGainFactor;
                        }
                        wellData.DataDictionary.Add("SCAN.HEADER.GAIN.INDEX", m_iGainIndex);
                        McsManager.GetMcs().SendMessage(wellData);
                    }

                // A cancelled scan throws unless the global exception mode lists
                // NoValidationExceptions.
                if(bScanWasCancelled)
                {
                    string sGlobalExceptionMode = MeasurementServer.GlobalExceptionMode;
                    List<string> listOfValidationExceptionModes = new List<string>(sGlobalExceptionMode.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                    bool bNoValidationExceptions = listOfValidationExceptionModes.Exists(delegate (string option)
                    {
                        return String.Compare(option, "NoValidationExceptions", true) == 0;
                    }
                                                                                        );
                    if (!bNoValidationExceptions)
                    {
                        throw MeasurementException.InvalidScanData(sKeyForLogging);
                    }

                }
            }
			// The cache key joins well, cycle text, scan name and label: well A1, empty cycle text
			// and scan S give "A1..S", and with label PAR "A1..S.PAR". The raw instrument
			// dictionary is kept so the partner label can be combined with it later.
			string sKeyCollectedScanData = String.Format("{0}.{1}.{2}", sWellIdentifier, wellData.CycleInfo, sScanName);
			string sKeyCollectedScanDataForLabel = String.Format("{0}.{1}", sKeyCollectedScanData, sLabel);
			
			// for gain optimization after scan, we need, soon, some baseline... 
			// So, caching data... SOLUTION AOK, but NOT very scalable... memory consumed.... 
			// Maybe a persistent disk cache would be better... and destroyed at the end of each measurement...
			// For now, we accept this solution, since we also consume a lot of memory for bitmaps...
			
			// keep labels coherent by keeping the siganl value at the dictionary level
			m_collectedDataArrays.Add(sKeyCollectedScanDataForLabel, hashTable);

            // Without precalculation, a one-label packet is handled a second time. The next queued
            // well data is taken and the LABEL header is forced to 2, so the handler treats the
            // same dictionary as the second label, which is then cached under that label.
            if (bOneLabelFP && iPreCalculation == -1)
            {
                //Reset WellData
                wellData = (FluorescencePolarizationWellData)DequeueWellData();
                sScanName = wellData.DataName;
                wellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);
                sIdentifierForLogging = string.Format("SCAN for Well={0} Row={1}/Col={2}  MeasNr={3} Cycle={4}", wellData.WellIdentifier, wellData.Row, wellData.Col, wellData.MeasurementNumber, wellData.CycleInfo.Length > 0 ? wellData.CycleInfo : "no");
                Logging.Info(sIdentifierForLogging);
                sWellIdentifier = wellData.WellIdentifier;

                hashTable["FLUO.SCAN.HEADER.LABEL"] = 2;
                HandleFluorescencePolarizationScanDataOneLabel handler = new HandleFluorescencePolarizationScanDataOneLabel(wellData, hashTable, Logging, m_iRangeMeasurementLoop);

                handler.HandleFPScanDataHeader(out iWaveLengthNumber, out iGainNumber, out iDataLength, out sLabel);
                handler.HandleFPScanSignalData(iWaveLengthNumber, out piMirPos, out piMirRefPos, out int[] piMirWellRefRaw);
                handler.HandleFPScanCalibration();
                handler.HandleFPScanDataValue();
                bScanWasCancelled = handler.HandleScanDataValidation();


                sKeyCollectedScanData = String.Format("{0}.{1}.{2}", sWellIdentifier, wellData.CycleInfo, sScanName);
                sKeyCollectedScanDataForLabel = String.Format("{0}.{1}", sKeyCollectedScanData, sLabel);

                // keep labels coherent by keeping the siganl value at the dictionary level
                m_collectedDataArrays.Add(sKeyCollectedScanDataForLabel, hashTable);
            }

            // Polarization is computed only once both PAR and PERP dictionaries are cached under
            // the same well, cycle and scan prefix. In the two-label path, the first packet of a
            // pair is only cached, and its well data is sent without polarization results.
            string sKeyCollectedScanDataForLabelPAR = String.Format("{0}.{1}", sKeyCollectedScanData, "PAR");
            string sKeyCollectedScanDataForLabelPERP = String.Format("{0}.{1}", sKeyCollectedScanData, "PERP");

            if (m_collectedDataArrays.ContainsKey(sKeyCollectedScanDataForLabelPAR) && 
                m_collectedDataArrays.ContainsKey(sKeyCollectedScanDataForLabelPERP))
            {
                Dictionary<string, object> dictPAR = m_collectedDataArrays[sKeyCollectedScanDataForLabelPAR];
                Dictionary<string, object> dictPERP = m_collectedDataArrays[sKeyCollectedScanDataForLabelPERP];

                // With automatic gain, the larger of the two channel means is recorded per well.
                // When either channel failed validation, NaN is recorded instead, which makes
                // IsGainDecreaseRequired ask for a decrease.
                if (m_bAutomaticGain)
                {
                    double dMaxValueParallel = Double.NaN;
                    bool bValidationParallel = false;
                    // One-label packets hold both channels in one dictionary under VALUE_X and
                    // VALUE_Y; two-label packets use VALUE in separate dictionaries.
                    string sMaxValueParallel = bOneLabelFP ? "FLUO.SCAN.SIGNAL.VALUE_X.MEAN" : "FLUO.SCAN.SIGNAL.VALUE.MEAN";
                    string sAllValueParallel = bOneLabelFP ? "FLUO.SCAN.SIGNAL.VALUE_X" : "FLUO.SCAN.SIGNAL.VALUE";

                    if (dictPAR.TryGetValue(sMaxValueParallel, out oValue))
                    {
                        dMaxValueParallel = (double)oValue;
                    }
                    if (dictPAR.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION", out oValue))
                    {
                        bValidationParallel = (((string)oValue) == "VALID");
                    }

                    double dMaxValuePerpendicular = Double.NaN;
                    bool bValidationPerpendicular = false;
                    string sMaxValuePerpendicular = bOneLabelFP ? "FLUO.SCAN.SIGNAL.VALUE_Y.MEAN" : "FLUO.SCAN.SIGNAL.VALUE.MEAN";
                    string sAllValuePerpendicular = bOneLabelFP ? "FLUO.SCAN.SIGNAL.VALUE_Y" : "FLUO.SCAN.SIGNAL.VALUE";

                    if (dictPERP.TryGetValue(sMaxValuePerpendicular, out oValue))
                    {
                        dMaxValuePerpendicular = (double)oValue;
                    }
                    if (dictPERP.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION", out oValue))
                    {
                        bValidationPerpendicular = (((string)oValue) == "VALID");
                    }

                    double dMaxValue = Math.Max(dMaxValueParallel, dMaxValuePerpendicular);
                    bool bValidationOK = bValidationParallel && bValidationPerpendicular;

                    // A NaN left by an earlier scan is dropped so a new result can replace it,
                    // while a valid value already stored for the well is kept.
                    if (m_oAutomaticGainValues.ContainsKey(sWellIdentifier) && double.IsNaN(m_oAutomaticGainValues[sWellIdentifier]))
                    {
                        m_oAutomaticGainValues.Remove(sWellIdentifier);
                    }

                    if (!m_oAutomaticGainValues.ContainsKey(sWellIdentifier))
                    {
                        if (bValidationOK)
                        {
                            m_oAutomaticGainValues.Add(sWellIdentifier, dMaxValue);
                        }
                        else
                        {   // REMEASURE THIS PLATE
                            m_oAutomaticGainValues.Add(sWellIdentifier, double.NaN);
                        }
                    }

                    // After a gain decrease, the raw arrays and means in both cached dictionaries
                    // are multiplied in place by the accumulated factor, each int truncated; 333 ×
                    // 2.5 = 832.5 becomes 832. CalculatePolarization then sees values comparable
                    // with earlier readings.
                    if (m_dGainFactor > 1)
                    {
                        if (bValidationOK)
                        {
                            if (dictPAR.TryGetValue(sAllValueParallel, out oValue))
                            {
                                int[] dataArray = oValue as int[];

                                for (int i = 0; i < dataArray.Length; i++)
                                {
                                    dataArray[i] = (int)(dataArray[i] * m_dGainFactor);
                                }
                                dictPAR[sAllValueParallel] = dataArray;
                            }

                            if (dictPERP.TryGetValue(sAllValuePerpendicular, out oValue))
                            {
                                int[] dataArray = oValue as int[];

                                for (int i = 0; i < dataArray.Length; i++)
                                {
                                    dataArray[i] = (int)(dataArray[i] * m_dGainFactor);
                                }
                                dictPERP[sAllValuePerpendicular] = dataArray;
                            }

                            dictPAR[sMaxValueParallel] = dMaxValueParallel * m_dGainFactor;
                            dictPERP[sMaxValuePerpendicular] = dMaxValuePerpendicular * m_dGainFactor;
                            if (bOneLabelFP && wellData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.MEAN", out oValue))
                            {
                                dMaxValue = (double)oValue;
                                wellData.DataDictionary["SCAN.SIGNAL.VALUE.MEAN"] = dMaxValue * m_dGainFactor;
                            }
                        }
                    }
                }

                // Added only when no path above has already set it.
                if (!wellData.DataDictionary.ContainsKey("SCAN.HEADER.GAIN.INDEX"))
                {
                    wellData.DataDictionary.Add("SCAN.HEADER.GAIN.INDEX", m_iGainIndex);
                }


                // Prepare Gain
                double dMeasBlankValueParallel = 0;
                double dMeasBlankValuePerpendicular = 0;
                // Blank choice: a well pre-measured as G-factor reference or blank uses the
                // G-factor blank means, and one pre-measured as MEAS.BLANK uses the measurement
                // blank means. Any other well uses the measurement blank means when present,
                // otherwise 0.
                if (m_dictPreMeasuredPositions.TryGetValue(sWellIdentifier, out oValue))
                {
                    string label = (string)oValue;
                    if (label.Contains("GFACTOR.REFERENCE") || label.Contains("GFACTOR.BLANK"))
                    {
						if (m_dictBlankMeanValues.TryGetValue("GFACTOR.BLANK.PAR.MEAN", out double dGFactorMean))
						{
							dMeasBlankValueParallel = dGFactorMean;
						}
						if (m_dictBlankMeanValues.TryGetValue("GFACTOR.BLANK.PERP.MEAN", out dGFactorMean))
						{
							dMeasBlankValuePerpendicular = dGFactorMean;
						}
					}
                    else if(label.Contains("MEAS.BLANK"))
                    {
						dMeasBlankValueParallel = m_dictBlankMeanValues["MEAS.BLANK.PAR.MEAN"];
						dMeasBlankValuePerpendicular = m_dictBlankMeanValues["MEAS.BLANK.PERP.MEAN"];
					}
                }
                else
                {
					if (m_dictBlankMeanValues.TryGetValue("MEAS.BLANK.PAR.MEAN", out double dMean))
					{
						dMeasBlankValueParallel = dMean;
					}
					if (m_dictBlankMeanValues.TryGetValue("MEAS.BLANK.PERP.MEAN", out dMean))
					{
						dMeasBlankValuePerpendicular = dMean;
					}
				}

                // Blanks are scaled by the same gain factor as the signal, so blank 200 with
                // factor 25 becomes 5000, before the reader computes polarization from both
                // dictionaries.
                Polarization.SetParallelBlank(dMeasBlankValueParallel * m_dGainFactor);
                Polarization.SetPerpendicularBlank(dMeasBlankValuePerpendicular * m_dGainFactor);

                IDictionary<string, object> dictPolarizationWellData = Polarization.CalculatePolarization(dictPAR, dictPERP);

                // G-factor, both blanks and the validation summary must be returned, or
                // MissingMeasurementResult is thrown. RFU, intensity, anisotropy and polarization
                // value are copied only when present.
                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.GFACTOR", out oValue))
                {
                    double dGFactor = (double)oValue;
                    Logging.Info("GFactor = " + dGFactor.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.GFACTOR", dGFactor);
                }
                else
                {
                    throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.POLARIZATION.GFACTOR");
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.BLANK.PAR", out oValue))
                {
                    double dBlankValue = (double)oValue;
                    Logging.Info("Blank Parallel = " + dBlankValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.BLANK.PARALLEL", dBlankValue);
                }
                else
                {
                    throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.POLARIZATION.BLANK.PAR");
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.BLANK.PERP", out oValue))
                {
                    double dBlankValue = (double)oValue;
                    Logging.Info("Blank Perpendicular = " + dBlankValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.BLANK.PERPENDICULAR", dBlankValue);
                }
                else
                {
                    throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.POLARIZATION.BLANK.PERP");
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.RFU.CORR.PAR", out oValue))
                {
                    double[] rfuCorrectedParallel = (double[])oValue;
                    Logging.InfoDump("Corrected RFU Parallel : ", rfuCorrectedParallel, 0, rfuCorrectedParallel.Length, DumpType.DoubleFixed, 8);
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.RFU.CORR.PAR.VALUE", rfuCorrectedParallel);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.RFU.CORR.PAR.MEAN", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Corrected RFU Parallel Mean = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.RFU.CORR.PAR.MEAN", dValue);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.RFU.CORR.PAR.STD", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Corrected RFU Parallel Std = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.RFU.CORR.PAR.STD", dValue);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.RFU.CORR.PERP", out oValue))
                {
                    double[] rfuCorrectedPerpendicular = (double[])oValue;
                    Logging.InfoDump("Corrected RFU Perpendicular : ", rfuCorrectedPerpendicular, 0, rfuCorrectedPerpendicular.Length, DumpType.DoubleFixed, 8);
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.RFU.CORR.PERP.VALUE", rfuCorrectedPerpendicular);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.RFU.CORR.PERP.MEAN", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Corrected RFU Perpendicular Mean = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.RFU.CORR.PERP.MEAN", dValue);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.RFU.CORR.PERP.STD", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Corrected RFU Perpendicular Std = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.RFU.CORR.PERP.STD", dValue);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.INTENSITY.PAR", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Intensity Parallel = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.INTESITY.PARALLEL", dValue);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.INTENSITY.PERP", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Intensity Perpendicular = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.INTESITY.PERPENDICULAR", dValue);
                }

                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.INTENSITY.TOTAL", out oValue))
                {
                    double dValue = (double)oValue;
                    Logging.Info("Intensity Total = " + dValue.ToString());
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.INTESITY.TOTAL", dValue);
                }

                // Anisotropy and polarization value are stored as doubles, or as the text
                // "INVALID" when the calculation returns that instead of a number.
                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.ANISOTROPY", out oValue))
                {
                    string valStr = oValue.ToString();
                    if (valStr.CompareTo("INVALID") != 0)
                    {
                        double dValue = (double)oValue;
                        Logging.Info("Anisotropy = " + dValue.ToString());
                        wellData.DataDictionary.Add("SCAN.POLARIZATION.ANISOTROPY.VALUE", dValue);
                    }
                    else
                    {
                        Logging.Info("Anisotropy = " + valStr);
                        wellData.DataDictionary.Add("SCAN.POLARIZATION.ANISOTROPY.VALUE", valStr);
                    }
                }
                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.VALUE", out oValue))
                {
                    string valStr = oValue.ToString();
                    if (valStr.CompareTo("INVALID") != 0)
                    {
                        double dValue = (double)oValue;
                        Logging.Info("Polarization Value = " + dValue.ToString());
                        wellData.DataDictionary.Add("SCAN.POLARIZATION.VALUE", dValue);
                    }
                    else
                    {
                        Logging.Info("Polarization Value = " + valStr);
                        wellData.DataDictionary.Add("SCAN.POLARIZATION.VALUE", valStr);
                    }
                }
                if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.VALIDATION", out oValue))
                {
                    string sValidation = (string)oValue;
                    Logging.Info("Polarization Validation Summary Result = " + sValidation);
                    wellData.DataDictionary.Add("SCAN.POLARIZATION.VALIDATION", sValidation);

                    string[] sScanValidation = null;
                    if (dictPolarizationWellData.TryGetValue("FLUO.SCAN.POLARIZATION.VALIDATION.DETAILS", out oValue))
                    {
                        sScanValidation = oValue as string[];
                        wellData.DataDictionary.Add("SCAN.POLARIZATION.VALIDATION.DETAILS", sScanValidation);
                    }
                    if (sValidation.CompareTo("VALID") != 0)
                    {
                        //this should not stop measurement
                        bScanWasCancelled = CancelBecauseValidationDetails(sScanValidation);
                    }
                }
                else
                {
                    throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.POLARIZATION.VALIDATION");
                }
            }


            // The last well data (the second one for a one-label packet) is sent after the
            // polarization results are added. A cancelled scan then throws with the well data XML,
            // unless the global exception mode contains NoValidationExceptions. The mode is split
            // on '|' and compared case-insensitively, so "A|novalidationexceptions" suppresses the
            // throw.
            if (wellData != null)
            {
                if (Logging.Log.IsDebugEnabled)
                {
                    Logging.Debug("MCS Posting Scan Well Data for: " + wellData.WellIdentifier  + System.Environment.NewLine);
                }
                McsManager.GetMcs().SendMessage(wellData);
                if (bScanWasCancelled)
                {
                    string sGlobalExceptionMode = MeasurementServer.GlobalExceptionMode;
                    List<string> listOfValidationExceptionModes = new List<string>(sGlobalExceptionMode.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                    bool bNoValidationExceptions = listOfValidationExceptionModes.Exists(delegate (string option)
                    {
                        return String.Compare(option, "NoValidationExceptions", true) == 0;
                    });

                    if (!bNoValidationExceptions)
                    {
                        throw MeasurementException.InvalidScanData(wellData.GetXml());
                    }
                }
            }
        }

        private static bool CancelBecauseValidationDetails(string[] sScanValidation)
        {
            bool bScanWasCancelled = false;

            return bScanWasCancelled;
        }


        #endregion
        #region IKineticMeasurementAction Members
        /// <summary>
        /// Prepares the FluorescencePolarization action for the report item in the current measurement cycle
        /// </summary>
        /// <param name="iCycle">Cycle number</param>
        /// <param name="oState">Run state object</param>
        /// <param name="actionList">Action list</param>
        public override void PrepareKineticCycle(int iCycle, IRunState oState, IActionList actionList)
        {
            // Auto gain state is reset before the base prepares the cycle, and from the second
            // cycle on, wells excluded in the previous cycle are released.
            StartAutoGainCycle(iCycle, oState);
            base.PrepareKineticCycle(iCycle, oState, actionList);

            if (iCycle > 0)
            {
                oState.ExcludedWells.Clear();
            }
        }

        /// <summary>
        /// At cycle 0, the first reference label's gain is saved as OriginalGain the first time. On
        /// a repeated run it is restored from OriginalGain instead, which also resends parameters,
        /// prepares NOREF and resets the accumulated factor to 1. The gain index restarts at 0
        /// either way.
        /// </summary>
        private void StartAutoGainCycle(int iCycle, IRunState oState)
        {
            if (iCycle == 0)
            {
                IFluorescenceRatioLabel GainReferenceLabel = (IFluorescenceRatioLabel)ReferenceReadingAction[0];	// first one holds the gain stuff....
                if (GainReferenceLabel.Gain.OriginalGain == 0)
                {
                    GainReferenceLabel.Gain.OriginalGain = GainReferenceLabel.Gain.Gain;
                }
                else
                {
                    GainReferenceLabel.Gain.Gain = GainReferenceLabel.Gain.OriginalGain;
                    ReferenceReadingAction.SendParameters(oState);
                    oState.Reader.Measurement.Prepare("NOREF", this);
                    m_dGainFactor = 1;
                }
                m_iGainIndex = 0;
            }

            // The previous cycle's largest valid value, divided by the last step's factor, is the
            // baseline IsGainDecreaseRequired projects from: 40000 after a step of 5 becomes 8000.
            // With no values it stays 0.
            m_dOldMaxValue = 0;
            foreach (double dValue in m_oAutomaticGainValues.Values)
            {
                if (!Double.IsNaN(dValue))
                {
                    m_dOldMaxValue = Math.Max(m_dOldMaxValue, dValue);
                }
            }
            m_dOldMaxValue /= m_dNewFactor;
            m_dNewFactor = 1;
            m_oAutomaticGainValues.Clear();
        }


        /// <summary>
        /// Terminates the FluorescencePolarization action for the report item in the current measurement cycle
        /// </summary>
        /// <param name="iCycle">Cycle number</param>
        /// <param name="oState">Run state object</param>
        /// <param name="actionList">Action list</param>
        public override void TerminateKineticCycle(int iCycle, IRunState oState, IActionList actionList)
        {
            base.TerminateKineticCycle(iCycle, oState, actionList);

            // Dropping the cached dictionaries and both measurement objects makes the next cycle
            // measure G-factor and blanks anew and decide the saving option again; the range loop
            // counter restarts.
            m_collectedDataArrays.Clear();

            m_BlankMeasurement = null;
            m_GFactorMeasurement = null;

            m_iRangeMeasurementLoop = 0;
        }
        #endregion

        #region Local Data

        /// <summary>
        /// Set from the reader in each range pass and used by HandleScanData; null until the first
        /// range pass.
        /// </summary>
        private IPolarization Polarization;

        /// <summary>
        /// Created lazily in RunBeforeRangeMeasurement and cleared in TerminateKineticCycle, so
        /// each kinetic cycle gets its own measurement objects.
        /// </summary>
        FluorescencePolarizationGFactorMeasurement m_GFactorMeasurement = null;
        FluorescencePolarizationGFactorMeasurement m_BlankMeasurement = null;

        /// <summary>
        /// Chosen when m_GFactorMeasurement is created; DontSaveGFactor also copies the measured
        /// factor into the settings and the reader's polarization.
        /// </summary>
        FluorescencePolarizationGFactorMeasurement.SavingOption m_GFactorSavingOption = FluorescencePolarizationGFactorMeasurement.SavingOption.DontSaveGFactor;

        /// <summary>
        /// It is the dictionary defining pre-measured column positions
        /// </summary>
        public WellObjectDictionary PreMeasuredPositions
        {
            get
            {
                // Returns the field's dictionary itself, so Set and Clear through this property
                // change what HandleScanData looks up.
                return m_dictPreMeasuredPositions;
            }
        }

        /// <summary>
        /// Called at the start of PrepareMeasurementMode; the null argument makes HandleScanData
        /// return before dequeuing anything.
        /// </summary>
        private void InitiateJITPrecompiling()
        {
            HandleScanData(null);

        }

        /// <summary>
        /// Defining pre-measured column positions
        /// </summary>
        private WellObjectDictionary m_dictPreMeasuredPositions = new WellObjectDictionary();

        /// <summary>
        /// Scan dictionaries keyed by well, cycle text, scan name and label; cleared in
        /// RunBeforeMeasurement and TerminateKineticCycle. Dictionary.Add throws ArgumentException
        /// if the same key arrives twice in between.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> m_collectedDataArrays = new Dictionary<string, Dictionary<string, object>>();

        #endregion

        #region GainOptimization

        /// <summary>
        /// Taken from the reading labels while parsing; it turns on per-well maxima collection in
        /// HandleScanData and the decrease check after each action list.
        /// </summary>
        private bool m_bAutomaticGain;
        /// <summary>
        /// A single-well range "X:X" picked by DetermineAutoGainRange; an empty value makes
        /// SetNewGain set the gain for all wells directly on the reader.
        /// </summary>
        private string m_sAutomaticGainRange = "A1:A1";

        /// <summary>
        /// Product of all gain-step factors since the last reset; 1 means no decrease, and
        /// HandleScanData rescales only when it is above 1.
        /// </summary>
        private double m_dGainFactor = 1;
        /// <summary>
        /// Previous cycle's maximum divided by the last step's factor; 0 means there was none.
        /// </summary>
        private double m_dOldMaxValue;
        /// <summary>
        /// Factor of the latest step only; StartAutoGainCycle uses it once and resets it to 1.
        /// </summary>
        private double m_dNewFactor = 1;
        /// <summary>
        /// Number of gain decreases since cycle 0, stamped into scan well data.
        /// </summary>
        private int m_iGainIndex;

        /// <summary>
        /// Automatic gain control parameters after Scan: contains parallel and perpendicular values per analyzed wallId
        /// </summary>
        private Dictionary<string, double> m_oAutomaticGainValues = new Dictionary<string, double>();

        /// <summary>
        /// Created fresh in each range pass and holding the GFACTOR.BLANK and MEAS.BLANK means that
        /// HandleScanData reads; null before the first pass.
        /// </summary>
        private Dictionary<string, double> m_dictBlankMeanValues   = null;

        private WellObjectDictionary m_dictPreGFactorReferencePositions = null;

        #endregion
    }
}
