namespace Garlario.At.Measurement.Server.Actions {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Text;

  using Garlario.At;
  using Garlario.At.Instrument.Common;
  using Garlario.At.Instrument.Common.Reader;
  using Garlario.At.Measurement.Common;
  using Garlario.At.Measurement.Server;
  using Garlario.At.Measurement.Server.Actions.Data;

  using Garlario.At.Common;
  using Garlario.At.Common.Results;
  using Garlario.At.DocumentManagement;
  using Garlario.At.DocumentManagement.Reader;
  using Garlario.At.Measurement.Grid;

  public class FluorescenceMeasurementAction : MeasurementCommon, IFluorescenceMeasurementAction {
    #region Member

    private ActionList m_MeasurementActions = new ActionList();

    private int m_iNumberOfMeasurements = -1;
    private int m_iOptimizationStartGain = FluorescenceOptimalGainMeasurement.DefaultGain;
    private FluorescenceRatioLabel m_RefLabel;
    private bool m_bGainIsExtendedDynamicRange;
    private bool m_bAutomaticGain;
    private string m_sAutomaticGainRange = "A1:A1";
    private double m_dGainFactor = 1;
    private double m_dOldMaxValue;
    private double m_dNewFactor = 1;
    private Dictionary<string, WellData> m_oLowGainValues = new Dictionary<string, WellData>();
    private Dictionary<string, WellData> m_oHighGainValues = new Dictionary<string, WellData>();
    private Dictionary<string, double> m_oAutomaticGainValues = new Dictionary<string, double>();
    private WellData m_oPrepareWellData;
    private int m_iGainIndex;
    private List<double> m_oValues = new List<double>();
    private double m_dMinimum = double.MaxValue;
    private bool m_bIncreaseGain;

    #endregion Member

    #region Constructor

    public FluorescenceMeasurementAction()
      : base("FLUORESCENCE") {
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Type save returing of ScriptBase
    /// </summary>
    private MeasurementFluoInt ScriptBase {
      get { return base.ScriptBase as MeasurementFluoInt; }
    }

    /// <summary>
    /// Check for multi measurement TRUE/FALSE
    /// CAUTION: Should no be used from the beginning of the parsing
    ///  Because we count the number of actions in the range
    /// </summary>
    private bool IsMultiMeasurement {
      // Only valid after Parse has counted the reading actions; before that the -1 sentinel
      // throws.
      get {
        if (m_iNumberOfMeasurements < 0) {
          throw MeasurementException.ValueOutOfRange(m_iNumberOfMeasurements);
        }

        return (m_iNumberOfMeasurements > 1);
      }
    }

    #endregion Properties

    #region Parsing

    public ValidationMessages Parse(IParseState oParseState
      , IAction oParsingParent
      , IAction oParent
      , IFactory classFactory
      , MeasurementFluoInt oScriptBase) {

      // basic initialization
      ValidationMessages validationMessages = 
        base.Parse(oParseState, oParsingParent, oParent, oScriptBase, classFactory);

      // integrate actions
      validationMessages.AddRange(
        oParseState.ScriptParser.ParseActions(oParseState, this, this, classFactory, oScriptBase.Actions, m_Actions));

      // Determine if we have multiple measurements ...
      m_iNumberOfMeasurements = m_Actions.CountType(typeof(RatioReadingActionBase)
        , ActionListCountType.CountAll);
      
      return validationMessages;
    }

    public override ValidationMessages ParseItem(IParseState oParseState
      , IAction oParsingParent
      , IAction oParent
      , object oAction
      , IFactory classFactory
      , IActionList actions) {

      ValidationMessages validationMessages = new ValidationMessages();
      // if only one reading, branch to parent class
      if (oAction.GetType() == typeof(MeasurementReading)) {
        // get typed copy of script entry
        MeasurementReading oRead = oAction as MeasurementReading;

        // create action
        FluorescenceRatioReadingAction oFReading = new FluorescenceRatioReadingAction();

        // parse within doc manager ........
        validationMessages.AddRange(oFReading.Parse(oParseState
          , this, oParent
          , classFactory, oRead, null, null, null));

        // is this the reference ?
        // if this is the reference label, then the reference action is registered and is part of the validation/tracing the actions
        FluorescenceRatioLabel label = oFReading[0] as FluorescenceRatioLabel;

        if (label != null) {
          m_bGainIsExtendedDynamicRange = label.Gain.Mode == GainMode.ExtendedDynamicRange;
          m_bAutomaticGain = label.Gain.AutomaticGain;
        }

        // The first reading becomes the reference. Later monochromator readings move the reference
        // to the reader's reference wavelength and widen its bandwidth to the largest one seen.
        if (!HasReferenceReadingAction) {
          ReferenceReadingAction = oFReading;

          // create copy for reference
          m_RefLabel =
            label
              .Clone() as FluorescenceRatioLabel;

          // setup defaults
          PrepareReferenceLabel(oParseState.Reader, oFReading, m_RefLabel);
          m_iOptimizationStartGain = m_RefLabel.Gain.Gain;
        }
        else if (oParseState.Reader.Reading.SupportsVariableBandwidths && oFReading.IsMonochromatorBased(oParseState.Reader)) {
          int referenceWavelength = oParseState.Reader.Reading.ReferenceWavelength;
          m_RefLabel.ExFilter.Wavelength = referenceWavelength.ToString();

          int iBandwidth1;
          int iBandwidth2;
          if (int.TryParse(label.ExFilter.Bandwidth, out iBandwidth1) &&
              int.TryParse(m_RefLabel.ExFilter.Bandwidth, out iBandwidth2)) {
            if (iBandwidth1 > iBandwidth2) {
              m_RefLabel.ExFilter.Bandwidth = label.ExFilter.Bandwidth;
            }
          }
        }

        // add validated reading
        actions.Add(oFReading);
      }
      else {
        validationMessages.AddRange(
          base.ParseItem(oParseState, oParsingParent, oParent, oAction, classFactory, actions));

        // Under extended dynamic range the single reference measurement is listed twice, giving
        // one low-gain and one high-gain pass.
        if (m_bGainIsExtendedDynamicRange && (actions.Count == 1)) {
          // Double the reference measurement for EDR
          actions.Add(actions[0]);
        }
      }

      return validationMessages;
    }

    #endregion Parsing

    #region Prepare

    private FluorescenceRatioLabel ReferenceLabel {
      get { return m_RefLabel; }
    }

    private void PrepareReferenceLabel(IReader reader,
      FluorescenceRatioReadingAction readingAction,
      IFluorescenceRatioLabel label) {
      int referenceWavelength = reader.Reading.ReferenceWavelength;
      if (readingAction.NumberOfExWavelengths > 1 && readingAction.IsMonochromatorBased(reader)) {
        label.ExFilter.Wavelength = referenceWavelength.ToString();

        if (reader.Reading.SupportsVariableBandwidths) {
          label.ExFilter.Bandwidth = readingAction.DetermineHighestExBandwidth;
        }
      }

      // A gain of zero or below means not set, so the default start gain is used.
      if (label.Gain.Gain <= 0) {
        label.Gain.Gain = FluorescenceOptimalGainMeasurement.DefaultGain;
      }
    }

    public override void PrepareMeasurementMode(IRunState oState) {
      InitiateJITPrecompiling();

      IMeasurement oMeasure = oState.Reader.Measurement;
      oMeasure.SetMeasurementMode("FI"
        , ScriptBase.ReadingMode.ToString().ToUpper());

      IVariables oVariables = oState.Reader.Variables;
      oVariables.InitVariables();

      PrepareGlobalSettings(oState);
      if (HasReferenceReadingAction) {
        PrepareReadingAction(oState, ReferenceReadingAction);
      }
    }

    /// <summary>
    /// Prepare after plate in
    /// </summary>
    /// <param name="oState">RunState</param>
    public override void PrepareAfterPlateIn(IRunState oState) {
      PrepareGlobalSettings(oState);
      if (HasReferenceReadingAction) {
        PrepareReadingAction(oState, ReferenceReadingAction);
      }

      IMeasurement measurement = oState.Reader.Measurement;
      measurement.PrepareAfterPlateIn();
    }

    /// <summary>
    /// PrepareGlobalSettings the activities for the run of the device
    /// This method is part of every algorithm !!!
    /// !!! NOT PER LABEL !!!
    /// </summary>
    /// <param name="oState">Running state including all information from previous measurements</param>
    public override void PrepareGlobalSettings(IRunState oState) {
      IMeasurement measurement = oState.Reader.Measurement;
      IFlash flash = oState.Reader.Flash;
      IReading reading = oState.Reader.Reading;

      measurement.ResetScanSettings();

      ClearActiveReadingAction();

      if (flash != null) {
        // set reading speed - to avoid problems with A_FLUO.RUNM file 
        // if speed is set to another value before
        if (m_RefLabel.IsSettingsValid)
          flash.ReadingSpeed = m_RefLabel.Settings.Rate;

        // set energy to auto
        flash.SetFlash("ENERGY", "AUTO");
      }

      // Ref part
      PrepareReferenceSettings(oState);
    }

    public void PrepareReferenceSettings(IRunState oState) {
      FluorescenceRatioReadingAction.SendPrepareParameters(oState, m_RefLabel);
    }

    /// <summary>
    /// Only prepare the measurement, all other preparations are done in PrepareGlobalSettings
    /// </summary>
    /// <param name="oState">Running state including all information from previous measurements</param>
    /// <param name="reading">Reading action to prepare</param>
    public override void RunPrepare(IRunState oState, RatioReadingActionBase reading) {
      IMeasurement measurement = oState.Reader.Measurement;

      EnqueueWellData(oState, reading
        , "FLUO.PREPARE.REF", "PREPARE POSITION"
        , 0, 0, 1, oState.Cycles.ToString()
        , MeasurementWellData.NoAddDictionary
        , MeasurementWellData.NoAddInfo);

      // run
      base.RunPrepare(oState, reading);

      long lStartTime = TimeoutTicker.TickCount;

      measurement.Prepare("REF", this);

      long lStopTime = TimeoutTicker.TickCount;

      // RunTicker gets the start time and the duration, both in thousandths of a tick-count unit.
      oState.RunTickers.SetTicker(reading.GetHashCode(), "PREPARE.REF",
        new RunTicker((ulong)(lStartTime * 1000),
                             (lStopTime - lStartTime) * 1000));

      SendMirrorPreparationNotification(oState, reading);
    }

    private void SendMirrorPreparationNotification(IRunState oState, RatioReadingActionBase reading) {
      // In order to get the real mirror movement for topside measurements send prepared mirror to host
      if (ScriptBase.ReadingMode.ToString().ToUpper() == "TOP") {
        IMirror mirror = oState.Reader.Mirror;
        if (mirror != null) {
          string mirrorPosition = mirror.GetPrepareMirror("TYPE");
          ActivityNotification notificationResult
            = new ActivityNotification(oState.RunGuid);
          notificationResult.ID = reading.ID;
          notificationResult.TimeStamp = DateTime.Now;
          notificationResult.ActivityDictionary.Add("Mirror_Prepared", mirrorPosition);
          McsManager.GetMcs().SendMessage(notificationResult);

          // In a stacker kinetic, only cycle 0 stores the prepared mirror so later plates reuse
          // it.
          if (oState.KineticState.RunKineticAsStackerKinetic && oState.KineticState.CurrentCycle == 0) {
            oState.KineticState.CurrentPlateSettings
                                .PrepareSettings.SetMirrorAt(ReferenceLabel.ScriptBase.Name, mirrorPosition);
          }
        }
      }
    }

    /// <summary>
    /// Prepare an action
    /// </summary>
    /// <param name="oAction">Action to prepare</param>
    /// <param name="oState">Running state including all information from previous measurements</param>
    /// <param name="actionList">List of sibling actions</param>
    protected override void PrepareAction(object oAction, IRunState oState, IActionList actionList) {
      if (oAction.GetType() == typeof(FluorescenceRatioReadingAction)) {
        if (IsMultiMeasurement) {
          FluorescenceRatioReadingAction readingAction = oAction as FluorescenceRatioReadingAction;
          // Switching to another reading action re-prepares the global and reference settings
          // first, which keeps the reference prepare aligned to the new label.
          if (!IsActiveReadingAction(readingAction)) {
            PrepareGlobalSettings(oState);
            if (PrepareReadingAction(oState, readingAction)) {
              IMeasurement measurement = oState.Reader.Measurement;
              measurement.Prepare("NOREF", this);
            }
          }
        }
      }
      else {
        base.PrepareAction(oAction, oState, actionList);
      }
    }

    #endregion Prepare

    #region Run Kinetic Preparation Measurement

    public override void PrepareWellKineticCycle(int iCycle, GridPathItem item, IRunState oState,
                                                 IActionList actionList) {
      StartAutoGainCycle(iCycle, oState);
      base.PrepareWellKineticCycle(iCycle, item, oState, actionList);
    }

    public override void TerminateWellKineticCycle(int iCycle, GridPathItem item, IRunState oState,
                                                   IActionList actionList) {
      if (m_bAutomaticGain && IsGainDecreaseRequired()) {
        DetermineAutoGainRange();
        SetNewGain(oState);
      }

      base.TerminateWellKineticCycle(iCycle, item, oState, actionList);
    }

    public override void PrepareKineticCycle(int iCycle, IRunState oState, IActionList actionList) {
      StartAutoGainCycle(iCycle, oState);
      base.PrepareKineticCycle(iCycle, oState, actionList);
    }

    public override void PrepareMultilabelKineticCycle(int iCycle, IRunState oState) {
      StartAutoGainCycle(iCycle, oState);
      base.PrepareMultilabelKineticCycle(iCycle, oState);
    }

    /// <summary>
    /// Runs right after RestoreReaderStateTask and right before PrepareNoRefInMultiLabelKinetic during runtime.
    /// Re-Applys the optimal gain for non kinetic measurements and hence only for Multilabel measurements.
    /// Only for the dynamic gain case.
    /// </summary>
    /// <param name="oState">Actual runstate.</param>
    public override void RunAfterRestoreStateBeforePrepareNoRefInMultiLabelKinetic(IRunState oState) {
      if (m_bAutomaticGain) {
        int gain = ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain;
        for (int iLoop = 0, iMax = ReferenceReadingAction.NumberOfLabels; iLoop < iMax; iLoop++) {
          oState.Reader.Gain.SetMeasurementGain(iLoop, "VALUE", gain);
        }
      }
    }

    #endregion Run Kinetic Preparation Measurement

    #region Gains

    private void StartAutoGainCycle(int iCycle, IRunState oState) {
      if (iCycle == 0) {
        IFluorescenceRatioLabel refLabel = (IFluorescenceRatioLabel)ReferenceReadingAction[0];

        // OriginalGain 0 marks a fresh run: the first cycle records the starting gain; later runs
        // restore it, resend parameters and reset the accumulated factor.
        if (refLabel.Gain.OriginalGain == 0) {
          refLabel.Gain.OriginalGain = refLabel.Gain.Gain;
        }
        else { 
          refLabel.Gain.Gain = refLabel.Gain.OriginalGain;
          ReferenceReadingAction.SendParameters(oState);
          oState.Reader.Measurement.Prepare("NOREF", this);
          m_dGainFactor = 1;
        }
        m_iGainIndex = 0;
      }

      // The previous maximum is divided by the last gain factor so it is on the scale of the
      // reduced gain, which keeps the trend test in IsGainDecreaseRequired consistent.
      m_dOldMaxValue = 0;
      foreach (double dValue in m_oAutomaticGainValues.Values) {
        if (!System.Double.IsNaN(dValue)) {
          m_dOldMaxValue = Math.Max(m_dOldMaxValue, dValue);
        }
      }

      m_dOldMaxValue /= m_dNewFactor;
      m_dNewFactor = 1;
      m_oAutomaticGainValues.Clear();
    }

    #endregion Gains

    #region Data

    /// <summary>
    /// NewWellData
    /// Generates a wel data instance and initializes base data.
    /// </summary>
    /// <returns></returns>
    public override MeasurementWellData NewWellData() {
      return new FluorescenceWellData(MCSGuid);
    }

    public override MeasurementWellData NewWellData(Guid uid) {
      return new FluorescenceWellData(uid);
    }

    #endregion Data

    #region Measurement

    public override bool IsOnTheFlyScanOverRangeAllowed(IRunState oState, IActionList actionList) {
      // On-the-fly scanning over range needs a single fluorescence reading with no excluded wells,
      // no scan and only one read per well.
      if (actionList.Count == 1 && actionList[0].GetType() == typeof(FluorescenceRatioReadingAction)) {
        if (oState.ExcludedWells.Count > 0) {
          return false;
        }

        FluorescenceRatioReadingAction readingAction = actionList[0] as FluorescenceRatioReadingAction;
        if (readingAction.IsScan) {
          return false;
        }
        if (readingAction.IsMultipleReadsPerWell(oState)) {
          return false;
        }

        return IsOnTheFlyScanAllowed;
      }
      return false;
    }

    private bool Is3DScanOverRange(IRunState oState, IList actionList) {
      if (actionList.Count == 1 && actionList[0].GetType() == typeof(FluorescenceRatioReadingAction)) {
        FluorescenceRatioReadingAction fluActionList = actionList[0] as FluorescenceRatioReadingAction;
        return fluActionList.Labels.Count == 1 && fluActionList[0].Is3DScan;
      }
      return false;
    }

    private void Run3DMeasurementOverRange(IRunState oState, IList actionList) {
      throw MeasurementException.InnerExceptionWrapper(
          new NotImplementedException("Fluorescence 3D Scan"));
    }

    public override void RunMeasurementOverRange(IRunState oState, IActionList actionList) {
      base.RunMeasurementOverRange(oState, actionList);
    }

    /// <summary>
    /// Run an action over a grid position
    /// </summary>
    /// <param name="oState">Running state including all information from previous measurements</param>
    /// <param name="oAction">Action to run</param>
    /// <param name="item">Current grid path item</param>
    /// <param name="actionList">List of sibling actions</param>
    public override void RunActionOverGridPosition(IRunState oState,
      object oAction,
      GridPathItem item,
      IActionList actionList) {
      if (oAction.GetType() == typeof(FluorescenceRatioReadingAction)) {
        FluorescenceRatioReadingAction readingAction = oAction as FluorescenceRatioReadingAction;
        IMovementReader movement = oState.Reader.Movement;
        IMeasurement measurement = oState.Reader.Measurement;

        if (IsMultiMeasurement) {
          if (!IsActiveReadingAction(readingAction)) {
            PrepareGlobalSettings(oState);
            if (PrepareReadingAction(oState, readingAction)) {
              measurement.Prepare("NOREF", this);
              movement.MoveToAbsolute("MTP",
                "X", item.From.CoordinateX,
                "Y", item.From.CoordinateY);
            }
          }
        }
        else {
          if (movement.IsPlateOut()) {
            movement.MoveToAbsolute("MTP",
              "X", item.From.CoordinateX,
              "Y", item.From.CoordinateY);
          }
        }
        RunScan(oState, readingAction, item);
      }
      else {
        base.RunActionOverGridPosition(oState, oAction, item, actionList);
      }
    }

    protected override void RunActionListMeasurement(IRunState oState, IActionList actionList) {
      // EDR
      int iCounter = 0;
      if (m_bGainIsExtendedDynamicRange) {
        m_oLowGainValues.Clear();
        m_oHighGainValues.Clear();
        m_oValues.Clear();
        m_dMinimum = double.MaxValue;
      }
      foreach (object oAction in actionList) {
        iCounter++;
        // The second action in an EDR list is the duplicated reference added during parsing;
        // before it runs, the gain is raised or the run is ended with the low-gain data.
        if (m_bGainIsExtendedDynamicRange && iCounter == 2) {
          double gain = ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain;
          // A gain of 255 or more is treated as the ceiling, so no higher second gain is tried and
          // factor 1 sends the default data.
          double factor = (gain < 255) ? CalcExtendedDynamicRangeGainFactor() : 1;
          if (factor != 1) {
            EDRSetSecondGain(oState, gain, factor);
          }
          else {
            EDRSendDefaultData(gain);
            // Returns before the duplicated action runs, so no high-gain scan happens and
            // CalcAndSendExtendedDynamicRangeData is skipped.
            return;
          }
        }
        RunActionMeasurement(oAction, oState, actionList);
      }

      if (m_bAutomaticGain && IsGainDecreaseRequired()) {
        DetermineAutoGainRange();
        SetNewGain(oState);
      }

      if (m_bGainIsExtendedDynamicRange) {
        CalcAndSendExtendedDynamicRangeData();
      }
    }

    #endregion Measurement

    #region Data Handling

    /// <summary>
    /// New Well Data for Reference
    /// </summary>
    /// <param name="data">Data from reader</param>
    public override void HandlePrepareData(object data) {
      if (data == null) {
        return;
      }

      Dictionary<string, object> dataArray = data as Dictionary<string, object>;
      FluorescenceWellData oData = DequeueWellData() as FluorescenceWellData;

      object val;
      int[] aData;

      // data
      if (dataArray.TryGetValue("FLUO.PREPARE.MEASGAIN.COUNTS", out val)) {
        aData = (int[])val;
        Logging.InfoDump("Prepare MeasGain Value : "
          , aData, 0, aData.Length);
        oData.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", aData);
      }
      if (dataArray.TryGetValue("FLUO.PREPARE.MEASDARK.COUNTS", out val)) {
        aData = (int[])val;
        Logging.InfoDump("Prepare MeasDark Counts : "
          , aData, 0, aData.Length);
        oData.DataDictionary.Add("PREPARE.MEASDARK.COUNTS", aData);
      }
      if (dataArray.TryGetValue("FLUO.PREPARE.REFGAIN.COUNTS", out val)) {
        aData = (int[])val;
        Logging.InfoDump("Prepare RefGain Counts : "
          , aData, 0, aData.Length);
        oData.DataDictionary.Add("PREPARE.REFGAIN.VALUE", aData);
      }
      if (dataArray.TryGetValue("FLUO.PREPARE.REFDARK.COUNTS", out val)) {
        aData = (int[])val;
        Logging.InfoDump("Prepare RefDark Counts : "
          , aData, 0, aData.Length);
        oData.DataDictionary.Add("PREPARE.REFDARK.COUNTS", aData);
      }
      if (dataArray.TryGetValue("FLUO.PREPARE.REFBRIGHT.COUNTS", out val)) {
        aData = (int[])val;
        Logging.InfoDump("Prepare RefBright Counts : "
          , aData, 0, aData.Length);
        oData.DataDictionary.Add("PREPARE.REFBRIGHT.COUNTS", aData);
      }

      // tickers
      if (dataArray.TryGetValue("FLUO.PREPARE.TICKER", out val)) {
        int[] aTicker = (int[])val;
        Logging.InfoDump("Prepare Tickers : "
          , aTicker, 0, aTicker.Length);
        oData.DataDictionary.Add("PREPARE.TICKER", aTicker);

        oData.RunState.RunTickers.SetTicker(oData.ReadingAction.ID,
                                            oData.RunState.ActiveWellName,
                                            new RunTicker((ulong)aTicker[0] * 1000));
      }
      else {
        oData.RunState.RunTickers.SetTicker(oData.ReadingAction.ID,
                                            oData.RunState.ActiveWellName,
                                            RunTicker.TickCount);
      }

      // the following validate message must be sent by the GUI in SampleCaseview.cs
      // for the reference measurement...
      string[] messages = { "VALID" };
      oData.DataDictionary.Add("PREPARE.VALIDATION", messages);

      if (Logging.Log.IsDebugEnabled) {
        string log
            = string.Format("MCS Sending Prepare Well Data for: {0}", oData.RunState.ActiveWellName);
        Logging.Debug(log);
      }

      // Under EDR the prepare data is held back until the second gain is known; EDRSetSecondGain
      // or EDRSendDefaultData sends it with both gains.
      if (m_bGainIsExtendedDynamicRange) {
        m_oPrepareWellData = oData;
      }
      else {
        McsManager.GetMcs().SendMessage(oData);
      }

      if (Logging.Log.IsDebugEnabled) {
        Logging.Debug("MCS Sending done. Return to Scan Data");
      }
    }

    public override void CleanUpQueueAfterPrepareDataHandling() {
      throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescenceAction.");
    }

    /// <summary>
    /// New Well Data
    /// Activity.Scan
    /// Automatic posting of WellData
    /// </summary>
    /// <param name="data">Data from reader</param>
    public override void HandleScanData(object data) {
      if (data == null) {
        return;
      }
      Dictionary<string, object> dataArray = data as Dictionary<string, object>;
      bool isValid = false;
      FluorescenceWellData oData = EnqueueFluorescenceWellData(dataArray, Logging);
      isValid = HandleFluorescenceScanData(dataArray, oData, Logging);

      if (Logging.Log.IsDebugEnabled) {
        string log
          = string.Format("MCS Posting Scan Well Data for: {0}\n", oData.WellIdentifier);
        Logging.Debug(log);
      }

      if (m_bGainIsExtendedDynamicRange) {
        // Keys carry the multiple-read grid X and Y so that each read point pairs its low- and
        // high-gain scans on its own. Example: "B3;1;2".
        string strKey = oData.WellIdentifier;
        object val;
        if (oData.DataDictionary.TryGetValue("SCAN.MULTIPLEREADS.GRID.X", out val)) {
          strKey = strKey + ";" + val.ToString();
        }
        if (oData.DataDictionary.TryGetValue("SCAN.MULTIPLEREADS.GRID.Y", out val)) {
          strKey = strKey + ";" + val.ToString();
        }

        // The first scan for a key is the low-gain pass and the second is the high-gain pass. A
        // third scan with the same key would throw in Add.
        if (!m_oLowGainValues.ContainsKey(strKey)) {
          m_oLowGainValues.Add(strKey, (WellData)oData.Clone());
          for (int i = 0; i < oData.WellIdentifiers.GetLength(0); i++) {
            double dValue;
            if (GetValueAsDouble(oData, out dValue, i)) {
              m_oValues.Add(dValue);
              if (dValue < m_dMinimum) {
                m_dMinimum = dValue;
              }
            }
            else {
              // Wells without a readable value are stored as +infinity so they sort last and count
              // neither as low nor as the minimum.
              m_oValues.Add(double.PositiveInfinity);
            }
          }
        }
        else {
          m_oHighGainValues.Add(strKey, (WellData)oData.Clone());
        }
      }

      if (m_bAutomaticGain) {
        string strMultipacket = "SCAN.HEADER.MULTIPACKET";
        if (oData.DataDictionary.ContainsKey(strMultipacket) &&
                  (bool)oData.DataDictionary[strMultipacket]) {
          HandleMultipacketScanDataWithAutogain(oData);
        }
        else {
          // recalculate irrelevant values (pipetting monitoring)
          if (m_oAutomaticGainValues.ContainsKey(oData.WellIdentifier) &&
            Double.IsNaN(m_oAutomaticGainValues[oData.WellIdentifier])) {
            m_oAutomaticGainValues.Remove(oData.WellIdentifier);
          }
          if (!m_oAutomaticGainValues.ContainsKey(oData.WellIdentifier)) {
            double dValue = 0;
            if (IsValid(oData)) {
              if (GetValueAsDouble(oData, out dValue, -1)) {
                m_oAutomaticGainValues.Add(oData.WellIdentifier, dValue);
              }
              else {
                m_oAutomaticGainValues.Add(oData.WellIdentifier, Double.NaN);
              }
            }
            else {
              m_oAutomaticGainValues.Add(oData.WellIdentifier, Double.NaN);
            }

          }

          double dFactoredValue;

          // The value stored for the gain decision stays unscaled, while the value sent to the
          // host is multiplied by the accumulated factor so cycles at different gains are
          // comparable.
          if (IsValid(oData) && GetValueAsDouble(oData, out dFactoredValue, -1)) {
            oData.DataDictionary.Remove("SCAN.SIGNAL.VALUE.MEAN");
            oData.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", dFactoredValue * m_dGainFactor);
          }
        }
      }

      // The gain index lets the host see how many gain steps preceded this scan.
      oData.DataDictionary.Add("SCAN.HEADER.GAIN.INDEX", m_iGainIndex);

      McsManager.GetMcs().SendMessage(oData);
      if (!isValid) {
        // A failed validation throws unless GlobalExceptionMode lists NoValidationExceptions,
        // matched case-insensitively among the '|' separated options. The data is sent before the
        // throw.
        List<string> options = new List<string>(MeasurementServer.GlobalExceptionMode.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        bool containsMode = options.Exists(option => String.Compare(option, "NoValidationExceptions", true) == 0);
        if (!containsMode) {
          throw MeasurementException.InvalidScanData(oData.GetXml());
        }
      }
    }

    /// <summary>
    /// With a negative index the validation is taken as a scalar string; otherwise it is taken as a
    /// string array and indexed.
    /// </summary>
    private bool IsValid(WellData oData, int iIndex) {
      object val;
      if (oData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALIDATION", out val)) {
        if (iIndex < 0) {
          if (val.Equals("VALID")) {
            return true;
          }
        }
        else {
          if (((string[])val)[iIndex].Equals("VALID")) {
            return true;
          }
        }
      }
      return false;
    }

    private void HandleMultipacketScanDataWithAutogain(FluorescenceWellData oWellData) {
      for (int i = 0; i < oWellData.WellIdentifiers.GetLength(0); i++) {
        string key = oWellData.WellIdentifiers[i];
        // recalculate irrelevant values (pipetting monitoring)
        if (m_oAutomaticGainValues.ContainsKey(key) && Double.IsNaN(m_oAutomaticGainValues[key])) {
          m_oAutomaticGainValues.Remove(key);
        }
        if (!m_oAutomaticGainValues.ContainsKey(key)) {
          double dValue = 0;
          if (IsValid(oWellData, i)) {
            if (GetValueAsDouble(oWellData, out dValue, i)) {
              m_oAutomaticGainValues.Add(key, dValue);
            }
            else {
              m_oAutomaticGainValues.Add(key, Double.NaN);
            }
          }
          else {
            m_oAutomaticGainValues.Add(key, Double.NaN);
          }
        }
        if (IsValid(oWellData, i)) {
          double dFactoredValue = 0;
          if (GetValueAsDouble(oWellData, out dFactoredValue, i)) {
            (oWellData.DataDictionary["SCAN.SIGNAL.VALUE.MEAN"] as double[])[i] = dFactoredValue * m_dGainFactor;
          }
        }
      }
    }

    /// <summary>
    /// A multipacket scan takes one queued well entry per packet: the first is kept and receives
    /// arrays of all wells, and the rest are dequeued and dropped. The queue must hold at least the
    /// packet count of entries.
    /// </summary>
    private FluorescenceWellData EnqueueFluorescenceWellData(Dictionary<string, object> dataArray, MeasurementLogging Logging) {
      FluorescenceWellData oWellData = DequeueWellData() as FluorescenceWellData;

      object value;
      if (dataArray.TryGetValue("FLUO.SCAN.HEADER.MULTIPACKETS", out value)) {
        int m = (int)value;
        oWellData.DataDictionary.Add("SCAN.HEADER.MULTIPACKET", true);
        bool multipleReads = false;
        string[] scanMultipleReads = null;
        string[] scanMultipleReadsPoint = null;
        int[] scanMultipleReadsGridX = null;
        int[] scanMultipleReadsGridY = null;
        int[] scanMultipleReadsOffsetX = null;
        int[] scanMultipleReadsOffsetY = null;

        if (oWellData.DataDictionary.TryGetValue("SCAN.MULTIPLEREADS", out value)) {
          multipleReads = true;
          scanMultipleReads = new string[m];
          scanMultipleReadsPoint = new string[m];
          scanMultipleReadsGridX = new int[m];
          scanMultipleReadsGridY = new int[m];
          scanMultipleReadsOffsetX = new int[m];
          scanMultipleReadsOffsetY = new int[m];
        }
        string[] wellIDs = new string[m];
        uint[] rows = new uint[m];
        uint[] columns = new uint[m];
        wellIDs[0] = oWellData.WellIdentifier;
        rows[0] = oWellData.Row;
        columns[0] = oWellData.Col;
        if (multipleReads) {
          scanMultipleReads[0] = (string)oWellData.DataDictionary["SCAN.MULTIPLEREADS"];
          scanMultipleReadsPoint[0] = (string)oWellData.DataDictionary["SCAN.MULTIPLEREADS.READPOINT"];
          scanMultipleReadsGridX[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.X"];
          scanMultipleReadsGridY[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.Y"];
          scanMultipleReadsOffsetX[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.X"];
          scanMultipleReadsOffsetY[0] = (int)oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.Y"];
        }
        for (int i = 1; i < m; i++) {
          FluorescenceWellData extraWellData = DequeueWellData() as FluorescenceWellData;
          wellIDs[i] = extraWellData.WellIdentifier;
          rows[i] = extraWellData.Row;
          columns[i] = extraWellData.Col;
          if (multipleReads) {
            scanMultipleReads[i] = (string)extraWellData.DataDictionary["SCAN.MULTIPLEREADS"];
            scanMultipleReadsPoint[i] = (string)extraWellData.DataDictionary["SCAN.MULTIPLEREADS.READPOINT"];
            scanMultipleReadsGridX[i] = (int)extraWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.X"];
            scanMultipleReadsGridY[i] = (int)extraWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.Y"];
            scanMultipleReadsOffsetX[i] = (int)extraWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.X"];
            scanMultipleReadsOffsetY[i] = (int)extraWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.Y"];
          }
        }
        oWellData.WellIdentifiers = wellIDs;
        oWellData.Rows = rows;
        oWellData.Columns = columns;
        if (multipleReads) {
          oWellData.DataDictionary["SCAN.MULTIPLEREADS"] = scanMultipleReads;
          oWellData.DataDictionary["SCAN.MULTIPLEREADS.READPOINT"] = scanMultipleReadsPoint;
          oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.X"] = scanMultipleReadsGridX;
          oWellData.DataDictionary["SCAN.MULTIPLEREADS.GRID.Y"] = scanMultipleReadsGridY;
          oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.X"] = scanMultipleReadsOffsetX;
          oWellData.DataDictionary["SCAN.MULTIPLEREADS.OFFSET.Y"] = scanMultipleReadsOffsetY;
        }
      }
      return oWellData;
    }

    public static bool HandleFluorescenceScanData(Dictionary<string, object> dataArray,
                                 MeasurementWellData oWellData,
                                 MeasurementLogging Logging) {
      // This branch only returns for the case where both are null. A call with just one of them
      // null goes on and fails.
      if (dataArray == null && (oWellData == null)) {
        return false;
      }
      oWellData.DataDictionary.Add("SCAN.SYSTEM.TICKER", Environment.TickCount);

      bool isMultiPacket;
      object value;
      if (dataArray.TryGetValue("FLUO.SCAN.HEADER.MULTIPACKETS", out value)) {
        isMultiPacket = true;
      }
      else {
        isMultiPacket = false;
      }

      int NumberOfWells = oWellData.WellIdentifiers.Length;
      if (isMultiPacket == false) {
        string strScanDisplay =
          string.Format("SCAN Data for Well={0} Row={1}/Col={2}  MeasNr={3} Cycle={4}"
                        , oWellData.WellIdentifier
                        , oWellData.Row
                        , oWellData.Col
                        , oWellData.MeasurementNumber
                        , oWellData.CycleInfo.Length > 0 ? oWellData.CycleInfo : "NO_CYCLE");
        Logging.Info(strScanDisplay);
      }
      else {
        StringBuilder logMsg = new StringBuilder(1024);
        logMsg.AppendFormat("SCAN over {0} Wells in MeasNr={1} Cycle={2}",
                            NumberOfWells,
                            oWellData.MeasurementNumber,
                            oWellData.CycleInfo.Length > 0 ? oWellData.CycleInfo : "NO_CYCLE");
        for (int i = 0; i < NumberOfWells; ++i) {
          logMsg.Append(Environment.NewLine);
          logMsg.AppendFormat("     Data Well={0} [Row={1}/Col={2}]",
                              oWellData.WellIdentifiers[i],
                              oWellData.Rows[i],
                              oWellData.Columns[i]);
        }
        Logging.Info(logMsg.ToString());
      }

      int[] aData = null;
      int[][] aDataArray = null;
      int[] lapData = null;
      int[][] lapDataArray = null;
      int[] moveToZValues;
      int[][] moveToZValueArray;

      int iGain = -1;

      // ApproximationValue Extra Integration Cycle
      int iApproximationValue = -1;

      // ExtraIntegrationCycle Number
      int iExtraIntegrationCycle = -1;

      if (isMultiPacket == false) {

        HandleFluorescenceIntensityScanData oScanData =
          new HandleFluorescenceIntensityScanData(oWellData, dataArray, Logging);

        // ScanDataHeader Part
        oScanData.HandleFluorescenceScanDataHeader(out iGain,
                                                   out iApproximationValue,
                                                   out iExtraIntegrationCycle);

        // ScanData FluoMeas Part (Only for Lamp-Handling Firmware 2940 and higher)
        oScanData.HandleFluorescenceScanSignalData(iGain,
          out aData,
          out lapData,
          out moveToZValues);

        // ScanDataCalibration Part
        oScanData.HandleFluorescenceScanCalibration();

        // ScanData Value Part
        oScanData.HandleFluorescenceScanDataValue();

        // ScanData Validation Part
        return !oScanData.HandleScanDataValidation();

      }
      else {
        // Multi Packet Version
        HandleFIMultiPacketScanData oScanData =
          new HandleFIMultiPacketScanData(oWellData, dataArray, Logging, NumberOfWells);

        // ScanDataHeader Part
        oScanData.HandleFluorescenceScanDataHeader(out iGain,
                                                   out iApproximationValue,
                                                   out iExtraIntegrationCycle);


        // ScanData FluoMeas Part (Only for Lamp-Handling Firmware 2940 and higher)
        oScanData.HandleFIMultiPacketScanSignalData(iGain,
                                                    out aDataArray,
                                                    out lapDataArray,
                                                    out moveToZValueArray);

        // ScanDataCalibration Part
        oScanData.HandleFluorescenceScanCalibration();

        // ScanData Value Part
        oScanData.HandleFIMultiPacketScanDataValue();

        // ScanData Validation Part
        return !oScanData.HandleFIMultiPacketScanDataValidation();
      }
    }

    private bool CancelBecauseValidationDetails(string[] sScanValidation) {
      bool ret = false;
      // negative detailed Validation possible but not Validation itself
      if (sScanValidation != null) {
        for (int i = 0; i < sScanValidation.Length; i++) {
          // only ignore the messages Lamp over or lamp drop out --> if
          // this error occurs then every wells are in the same state
          if (sScanValidation[i].CompareTo("VALID") != 0) {
            if (sScanValidation[i].Contains("LAMP OVER") ||
              sScanValidation[i].Contains("LAMP DROP OUT")) {
              ret = true;
              break;
            }
          }
        }
      }
      return ret;
    }

    #endregion Data Handling

    #region Public Tools

    /// <summary>
    /// PrepareMeasurement all stuff for the measurement
    /// the activities are device and algorithm dependent
    /// </summary>
    /// <param name="oState">Running state including all information from previous measurements</param>
    public override void PrepareMeasurement(IRunState oState) {
      // compute to be measure wells on the fly when old syntax is used
      base.PrepareMeasurement(oState);
    }

    #endregion Public Tools

    #region Private Tools

    /// <summary>
    /// Int the JIT precompiling following lengthy method will not be
    /// executed at measur runtime
    /// </summary>
    private void InitiateJITPrecompiling() {
      // Called with null so these methods are JIT-compiled before the run. Both accept the null
      // arguments without touching the reader.
      HandleScanData(null);
      HandleFluorescenceScanData(null, null, null);
    }

    #endregion Private Tools

    #region Automatic Gain Handling

    /// <summary>
    /// Picks the well to calibrate the new gain on: among wells above 15000, the one closest to
    /// 15000; failing that, the first one above 5000 (999999999 marks the choice so that no later
    /// well below 15000 replaces it). An empty range means no usable well.
    /// </summary>
    private void DetermineAutoGainRange() {
      double lastDiffB05 = double.PositiveInfinity;

      foreach (KeyValuePair<string, double> current in m_oAutomaticGainValues) {
        if (!double.IsNaN(current.Value)) {
          if (current.Value > 15000) {
            if (current.Value - 15000 < lastDiffB05) {
              m_sAutomaticGainRange = current.Key + ":" + current.Key;
              lastDiffB05 = (current.Value - 15000);
            }
          }
          else if (current.Value > 5000 && Double.IsPositiveInfinity(lastDiffB05)) {
            m_sAutomaticGainRange = current.Key + ":" + current.Key;
            lastDiffB05 = 999999999;
          }
        }
      }
      if (Double.IsPositiveInfinity(lastDiffB05)) {
        m_sAutomaticGainRange = "";
      }
    }

    /// <summary>
    /// A decrease is required if any well is NaN (invalid), if this is the first cycle and the
    /// maximum exceeds 40000, or otherwise if the maximum projected four cycles ahead exceeds
    /// 45000. Example: old 30000, new 35000 gives 35000 + 5000*4 = 55000 &gt; 45000.
    /// </summary>
    private bool IsGainDecreaseRequired() {
      double dMaxValue = 0;
      foreach (double dValue in m_oAutomaticGainValues.Values) {
        if (!System.Double.IsNaN(dValue)) {
          dMaxValue = Math.Max(dMaxValue, dValue);
        }
        else {
          return true;
        }
      }

      if (m_dOldMaxValue == 0) {
        if (dMaxValue > 40000) {
          return true;
        }
      }
      else if (dMaxValue + (dMaxValue - m_dOldMaxValue) * 4 > 45000) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Lowers the gain to 4/5 (at least 1) and asks for the measured factor on the chosen well.
    /// With no usable well it lowers it to 2/3 and assumes factor 20. The product of factors scales
    /// later values back to the original gain.
    /// </summary>
    private void SetNewGain(IRunState oState) {
      double originalGain = ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain;
      double newNewGain = Math.Max(1, originalGain * 4 / 5);
      double gainFactor = 5;
      if (String.IsNullOrEmpty(m_sAutomaticGainRange)) {
        newNewGain = Math.Max(1, originalGain * 2 / 3);
        gainFactor = 20;
      }
      else {
        gainFactor = new FluorescenceAutomaticGain().GetGainFactor(oState,
          (FluorescenceRatioReadingAction)ReferenceReadingAction,
          (int)originalGain,
          (int)newNewGain,
          m_sAutomaticGainRange);
      }
      m_dGainFactor *= gainFactor;
      m_dNewFactor = gainFactor;
      ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain = (int)newNewGain;
      m_iGainIndex++;

      // The reader gain is only set here for the empty-range case; otherwise the gain-factor
      // measurement on the chosen well is expected to have applied the new gain.
      if (String.IsNullOrEmpty(m_sAutomaticGainRange)) {
        for (int iLoop = 0,
          iMax = ((FluorescenceRatioReadingAction)ReferenceReadingAction).NumberOfLabels;
          iLoop < iMax;
          iLoop++) {
          oState.Reader.Gain.SetMeasurementGain(iLoop, "VALUE", (int)newNewGain);
        }
        IMeasurement measurement = oState.Reader.Measurement;
        measurement.Prepare("NOREF", this);
      }
    }

    #endregion Automatic Gain Handling

    #region EDR

    /// <summary>
    /// Set the second gain for EDR measurement and send data
    /// </summary>
    /// <param name="oState">RunState</param>
    /// <param name="dGain">first gain</param>
    /// <param name="dGainFactor">factor for second gain</param>
    private void EDRSetSecondGain(IRunState oState, double dGain, double dGainFactor) {
      int[] aGain = new int[2];
      aGain[0] = (int)dGain;
      // The second gain is capped at 255.
      dGain = Math.Min(255, dGain * dGainFactor);
      aGain[1] = (int)dGain;
      m_oPrepareWellData.DataDictionary.Remove("PREPARE.MEASGAIN.VALUE");
      m_oPrepareWellData.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", aGain);
      McsManager.GetMcs().SendMessage(m_oPrepareWellData);
      ((IFluorescenceRatioLabel)ReferenceReadingAction[0]).Gain.Gain = (int)dGain;
      ReferenceReadingAction.SendParameters(oState);
      IMeasurement measurement = oState.Reader.Measurement;
      measurement.Prepare("NOREF", this);
    }

    private void EDRSendDefaultData(double dGain) {
      int[] aGain = new int[2];
      aGain[0] = (int)dGain;
      aGain[1] = (int)dGain;
      m_oPrepareWellData.DataDictionary.Remove("PREPARE.MEASGAIN.VALUE");
      m_oPrepareWellData.DataDictionary.Add("PREPARE.MEASGAIN.VALUE", aGain);
      McsManager.GetMcs().SendMessage(m_oPrepareWellData);

      // The low-gain data is sent twice so that both measurement slots of the EDR pair are filled
      // by the host.
      foreach (WellData oWellData in m_oLowGainValues.Values) {
        WellData clone = (WellData)oWellData.Clone();
        McsManager.GetMcs().SendMessage(clone);
      }

      foreach (WellData oWellData in m_oLowGainValues.Values) {
        WellData clone = (WellData)oWellData.Clone();
        McsManager.GetMcs().SendMessage(clone);
      }
    }

    /// <summary>
    /// Derives the EDR second-gain multiplier from the sorted low-gain values. Values below 200
    /// count as no signal; if at least three quarters are such, or none is 200 or more, returns 1
    /// and EDR falls back to default data. Otherwise it returns (48000 / smallest value of 200 or
    /// more) raised to 10/68, capped at 2. Example: minimum 3000 gives 16^(10/68) ≈ 1.50.
    /// </summary>
    private double CalcExtendedDynamicRangeGainFactor() {
      int iCount = 0;
      double minValue = double.MaxValue;

      m_oValues.Sort();

      for (int i = 0; i < m_oValues.Count; i++) {
        if (m_oValues[i] < 200) {
          iCount++;
        }
        else if (m_oValues[i] < minValue) {
          minValue = m_oValues[i];
        }
      }

      // The integer cast floors the threshold, so with 3 values one value below 200 already
      // reaches it (0.75*3 -> 2? no, floors to 2), meaning two of three suffice.
      if (iCount >= (int)(0.75 * m_oValues.Count)) {
        return 1; //not a proper factor: no data from low gain
      }

      if (minValue != double.MaxValue) {
        double dFactor = 48000 / minValue;

        // The 10/68 exponent turns the signal ratio into a gain multiplier, so a 16x headroom
        // becomes about a 1.5x gain step.
        double dDoubleRoot = Math.Pow(dFactor, (double)10 / (double)68);

        return Math.Min(2, dDoubleRoot);
      }
      else {
        return 1; //not a proper factor: no data from high gain
      }
    }

    /// <summary>
    /// Returns the high-to-low gain ratio summed over wells present in both passes, both VALID, and
    /// with low-gain value at least max(10, smallest low-gain value). Returns -1 when either sum is
    /// zero, for example with no matching wells.
    /// </summary>
    private double CalcEDRFactor() {
      double dMinimum = Math.Max(10, m_dMinimum);
      double dLowData = 0;
      double dHighData = 0;
      foreach (string strKey in m_oLowGainValues.Keys) {
        WellData oLowData;
        WellData oHighData;
        if (m_oLowGainValues.TryGetValue(strKey, out oLowData) && m_oHighGainValues.TryGetValue(strKey, out oHighData)) {
          // The local names here are swapped: dHighValue and dLowData come from the low-gain pass
          // and the others from the high-gain pass, so dFactor is high over low.
          if (IsMultipacket(oLowData)) {
            string[] aHighIdentifier = oLowData.WellIdentifiers;
            string[] aHighValidation = oLowData.ValidationArray;
            string[] aLowIdentifier = oHighData.WellIdentifiers;
            string[] aLowValidation = oHighData.ValidationArray;
            for (int i = 0; i < aHighIdentifier.Length; i++) {
              if (aHighIdentifier[i].Equals(aLowIdentifier[i]) && aHighValidation[i].Equals("VALID") && aLowValidation[i].Equals("VALID")) {
                double dHighValue = 0;
                double dLowValue = 0;
                if (GetValueAsDouble(oLowData, out dHighValue, i) && GetValueAsDouble(oHighData, out dLowValue, i)) {
                  if (dHighValue >= dMinimum) {
                    dLowData += dHighValue;
                    dHighData += dLowValue;
                  }
                }
              }
            }
          }
          else if (IsValid(oLowData) && IsValid(oHighData)) {
            double dHighValue = 0;
            double dLowValue = 0;
            if (GetValueAsDouble(oLowData, out dHighValue, -1) && GetValueAsDouble(oHighData, out dLowValue, -1)) {
              if (dHighValue >= dMinimum) {
                dLowData += dHighValue;
                dHighData += dLowValue;
              }
            }
          }
        }
      }

      double dFactor = -1;

      // Multiplying the sums guards against dividing by zero and also rejects a negative total
      // from either pass.
      if (dLowData * dHighData > 0) {
        dFactor = dHighData / dLowData;
      }

      return dFactor;
    }

    /// <summary>
    /// A factor of -1 sends only the low-gain data. Otherwise wells that are VALID at high gain are
    /// sent as they are, and wells INVALID at high gain but VALID at low gain get the low-gain
    /// value times the factor.
    /// </summary>
    private void SendEDRData(double dFaktor) {
      WellData oHighGainWellData;
      WellData oLowGainWellData;
      foreach (string key in m_oHighGainValues.Keys) {
        oHighGainWellData = m_oHighGainValues[key];
        // Every high-gain key has a low-gain entry, since HandleScanData files the first scan of a
        // key as low and only repeats as high.
        oLowGainWellData = m_oLowGainValues[key];
        if (dFaktor == -1) {
          oLowGainWellData.MeasurementNumber = 1;
          McsManager.GetMcs().SendMessage(oLowGainWellData);
        }
        else if (IsMultipacket(oLowGainWellData)) {
          string[] aHighValidation = oHighGainWellData.ValidationArray;
          string[] aLowValidation = oLowGainWellData.ValidationArray;
          for (int j = 0; j < aHighValidation.Length; j++) {
            if (aHighValidation[j].Equals("INVALID") && aLowValidation[j].Equals("VALID")) {
              double dValue = 0;
              if (GetValueAsDouble(oLowGainWellData, out dValue, j)) {
                dValue = dValue * dFaktor;
                // A single-entry validation array is stored as the scalar SCAN.SIGNAL.VALIDATION,
                // so that key is overwritten instead of the array element.
                if (aHighValidation.Length > 1) {
                  oHighGainWellData.ValidationArray[j] = "VALID";
                }
                else {
                  oHighGainWellData.DataDictionary["SCAN.SIGNAL.VALIDATION"] = "VALID";
                }
                SetDoubleMatrixValue(oHighGainWellData, dValue, j);
              }
            }
          }
          McsManager.GetMcs().SendMessage(oHighGainWellData);
        }
        else if (IsValid(oHighGainWellData)) {
          oHighGainWellData.MeasurementNumber = 1;
          McsManager.GetMcs().SendMessage(oHighGainWellData);
        }
        else {
          WellData oLowData;
          if (m_oLowGainValues.TryGetValue(key, out oLowData)) {
            double dValue = 0;
            if (GetValueAsDouble(oLowData, out dValue, -1)) {
              dValue = dValue * dFaktor;
              oLowGainWellData.DataDictionary.Remove("SCAN.SIGNAL.VALUE.MEAN");
              oLowGainWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", dValue);
              oLowGainWellData.MeasurementNumber = 1;
              // oLowData and oLowGainWellData come from the same dictionary entry with the same
              // key, so the scaled value set above is what gets sent.
              McsManager.GetMcs().SendMessage(oLowData);
            }
            else {
              oHighGainWellData.MeasurementNumber = 1;
              McsManager.GetMcs().SendMessage(oHighGainWellData);
            }
          }
          else {
            oHighGainWellData.MeasurementNumber = 1;
            McsManager.GetMcs().SendMessage(oHighGainWellData);
          }
        }
      }
    }

    private bool IsMultipacket(WellData oWellData) {
      string strMultipacket = "SCAN.HEADER.MULTIPACKET";
      bool bMultipacket = false;
      if (oWellData.DataDictionary.ContainsKey(strMultipacket) && (bool)oWellData.DataDictionary[strMultipacket]) {
        bMultipacket = (bool)oWellData.DataDictionary[strMultipacket];
      }

      return bMultipacket;
    }

    /// <summary>
    /// Calculate and send extended dynamic range scan data when EDR is selected
    /// </summary>
    private void CalcAndSendExtendedDynamicRangeData() {
      double dFaktor = CalcEDRFactor();
      SendEDRData(dFaktor);
    }

    private static bool IsValid(WellData oData) {
      object val;
      if (oData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALIDATION", out val) && val.Equals("VALID")) {
        return true;
      }
      else {
        return false;
      }
    }

    private static bool SetDoubleMatrixValue(WellData oData, double dValue, int iIndex) {
      object val;
      if (oData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.MEAN", out val)) {
        if (val is int[]) {
          ((int[])val)[iIndex] = (int)dValue;
        }
        else if (val is double[]) {
          ((double[])val)[iIndex] = dValue;
        }

        return true;
      }
      else {
        return false;
      }
    }

    /// <summary>
    /// Index -1 means a scalar value; for arrays it reads element 0.
    /// </summary>
    private static bool GetValueAsDouble(WellData oData, out double dValue, int iIndex) {
      if (iIndex == -1) {
        iIndex = 0;
      }

      object val;
      if (oData.DataDictionary.TryGetValue("SCAN.SIGNAL.VALUE.MEAN", out val)) {
        if (val is double) {
          dValue = (double)val;
        }
        else if (val is int) {
          // A boxed int is unboxed as int and then widened to double.
          dValue = (int)val;
        }
        else if (val is double[]) {
          dValue = ((double[])val)[iIndex];
        }
        else if (val is int[]) {
          dValue = ((int[])val)[iIndex];
        }
        else {
          dValue = 0;
          return false;
        }
      }
      else {
        dValue = 0;
        return false;
      }

      return true;
    }

    #endregion EDR

    /// <summary>
    /// Search the parent with a special type recursively
    /// Helper tool for EXTSYNC currently
    /// </summary>
    /// <param name="actionList">corresponding actionList</param>
    /// <param name="searchForType">Type to search for</param>
    /// <returns>Searched action, null otherwise</returns>
    private Action SearchParentType(IActionList actionList, Type searchForType) {
      if (actionList.Count == 0) {
        return null;
      }

      Action action = actionList[0] as Action;
      return action.SearchParentType(searchForType);
    }

    #region Z-position Optimization Before Measurement
    /// <summary>
    /// Optimize Z-position if needed before the measurement starts
    /// </summary>
    /// <returns>false if something goes wrong</returns>
    private bool RunOptimizeZPositionForBottomBeforeMeasurement(IRunState oState, IActionList actionList) {
      //1. Get EXTSYNC info and set 500 above measurement range if in range.
      int ZPosToMoveOut = SampleCaseAction.GetUsableHeight(oState.ActiveSampleCase) + 500;

      // Get the Z position from the configuration file
      IPosition positions = oState.Reader.Position;
      NumRange zRange
        = positions.GetPositionRange("FIL", "Z");

      int iMaximumZPosition = zRange.Max;

      // Override the ZPosition with the ZPosToMoveOut it at least one are BOTTOM measurement
      foreach (Action action in actionList) {
        if (action.GetType() == typeof(FluorescenceRatioReadingAction)) {
          //find out if Extended Sync is set - we need ZPosToMoveOut to go to top position
          Action searchAction
            = SearchParentType(actionList, typeof(InjectionReadingAction));

          // Get the fluorescence reading action
          FluorescenceRatioReadingAction fluReadingAction
            = action as FluorescenceRatioReadingAction;

          // check always all labels
          foreach (RatioReadingLabelBase oRatioLabel in fluReadingAction) {
            FluorescenceRatioLabel label = oRatioLabel as FluorescenceRatioLabel;

            // nothing set, use the maximum Z position
            if (label.ZPosition == null) {
              label.ZPosition = new ReadingZPosition();
              label.ZPosition.Mode = ZPositionMode.Manual;
              label.ZPosition.ZPosition = iMaximumZPosition;
            }

            //check if we have extended sync and move Z down
            if (searchAction != null) {
              label.ZPosition.ZPosition = ZPosToMoveOut;
            }

            // Check whether the reader label had not a ZPosition and the reading mode is bottom
            if (m_RefLabel.ZPosition == null) {
              // Override the ref label z position with the z label position
              m_RefLabel.ZPosition = label.ZPosition.Clone();
            }
          }
        }
        else {
          ISubActionable subActionable = action as ISubActionable;
          if (subActionable != null) {
            // Determine and prepare (if required) the optimal Z position for the subactions
            RunOptimizeZPositionForBottomBeforeMeasurement(oState, subActionable.Actions);
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Optimize z position before measurement
    /// </summary>
    /// <param name="oState"></param>
    /// <returns></returns>
    private bool RunOptimizeZPositionBeforeMeasurement(IRunState oState) {
      // Get the position object
      IPosition positions = oState.Reader.Position;
      if (positions == null) {
        return true;
      }

      // Check the reading mode being bottom
      if (ScriptBase.ReadingMode.ToString().ToUpper()
          == "BOTTOM") {
        //already done
        return true;
      }

      // Check whether Z position exist and if yes then try to optimize is
      StringRange filterPositions = positions.GetPositions("FIL");
      if (filterPositions.Exists("Z")) {
        // Determine the optimal Z position

        Logging.Info("RUN OptimalZ before Measurement");

        oState.MeasurementActions = Actions;

        // Clear the well data queue
        ClearWellDataQueue();

        // Prepare the measurement mode
        PrepareMeasurementMode(oState);

        // Set Measurement mode
        IMeasurement oMeasure = oState.Reader.Measurement;
        oMeasure.SetMeasurementMode("FI", ScriptBase.ReadingMode.ToString().ToUpper());

        // Get the current Z position at which the measurement will occur
        int minZPosition = SampleCaseAction.GetUsableHeight(oState.ActiveSampleCase);

        // Create the class instance for the optimal Z measurement
        FluorescenceOptimalZMeasurement oOptZPosMeasurement
          = new FluorescenceOptimalZMeasurement();
        oOptZPosMeasurement.MinZPosition = minZPosition;
        // Run the optimization
        oOptZPosMeasurement.RunOptimalZMeasurement(oState, m_Actions);

        // Override/set the reference reading action ZPosition
        if ((ReferenceReadingAction != null) &&
           (ReferenceReadingAction.Labels.Count > 0)) {
          FluorescenceRatioLabel label = ReferenceReadingAction[0] as FluorescenceRatioLabel;
          if (label.ZPosition != null) {
            m_RefLabel.ZPosition = label.ZPosition.Clone();
          }
        }

        m_iOptimizationStartGain = oOptZPosMeasurement.CurrentGain;

        // Check for ZPositionOnlyMode  - Just determine the optimal Z position
        //                               skip the rest of the measurement
        if (oOptZPosMeasurement.ZPositionOnlyMode) {
          // In Z-position-only mode the run ends here and false stops the remaining measurement.
          RunTerminate(oState);

          // Exit and skip rest of the measurement
          return false;
        }
      }
      else {
        m_RefLabel.ZPosition = null;
      }
      return true;
    }
    #endregion

    #region Gain Optimization Before measurement
    /// <summary>
    /// Gain optimization before measurement starts
    /// </summary>
    /// <param name="oState"></param>
    /// <returns></returns>
    private bool RunOptimizeGainBeforeMeasurement(IRunState oState) {
      // Get the gain object
      IGain gainObject = oState.Reader.Gain;

      // Check if object not null
      if (gainObject == null) {
        return true;
      }

      // Check for gain optimization mode not being manual then perform gain optimization
      if (m_RefLabel.Gain.Mode != GainMode.Manual) {
        Logging.Info("PREPARE Optimal Gain Measurement");

        oState.MeasurementActions = Actions;

        // Clear the well data queue
        ClearWellDataQueue();
        // Check refrence label available if yes then try to optimzie gain
        if ((ReferenceReadingAction != null) &&
           (ReferenceReadingAction.Labels.Count > 0)) {
          // Check for gain optimization mode not being manual then
          if (m_RefLabel.Gain.Mode != GainMode.Manual) {
            // get the gain label
            FluorescenceRatioLabel label = ReferenceReadingAction[0] as FluorescenceRatioLabel;
            // Set the gain
            label.Gain.Gain = m_iOptimizationStartGain;
          }
          else {
            // Read labels gain
            m_iOptimizationStartGain = m_RefLabel.Gain.Gain;
          }
        }

        // Set the measurement Gain
        m_RefLabel.Gain.Gain = m_iOptimizationStartGain;

        // Prepare the measurement mode
        PrepareMeasurementMode(oState);

        // No Range wells necessary for Gain calculation
        SampleCaseRange wells = null;

        // Create the class instance for the optimal gain measurement
        FluorescenceOptimalGainMeasurement oOptGainMeasurement
          = new FluorescenceOptimalGainMeasurement(wells);
        oOptGainMeasurement.StartGain = m_iOptimizationStartGain;
        // Run the optimization
        oOptGainMeasurement.RunOptimalGainMeasurement(oState, m_Actions);

        // Override/set the reference reading action Gain
        if ((ReferenceReadingAction != null) &&
           (ReferenceReadingAction.Labels.Count > 0)) {
          FluorescenceRatioLabel label = ReferenceReadingAction[0] as FluorescenceRatioLabel;
          m_RefLabel.Gain.Gain = label.Gain.Gain;
        }
      }
      return true;
    }
    #endregion

    #region Ratio Label Optimization Before Measurement
    /// <summary>
    /// Ratio label optimization before measurement starts
    /// </summary>
    /// <param name="oState"></param>
    /// <returns></returns>
    private bool RunOptimizeRatioLabelBeforeMeasurement(IRunState oState) {
      // Get the reference gain object
      IRefGain refGainObject = oState.Reader.RefGain;

      // Check if object not null
      if (refGainObject == null) {
        return true;
      }

      // Check for multiple labels and if only one label available then don't need to
      // optimize the ratio, don't prepare optimal ratio label
      FluorescenceOptimalRatioLabelMeasurement oRatioMeas
        = new FluorescenceOptimalRatioLabelMeasurement();
      if (oRatioMeas.CountRatioLabels(m_Actions) > 1) {
        Logging.Info("RUN Optimal Ratio Label before Measurement");

        oState.MeasurementActions = Actions;

        // Clear the well data queue
        ClearWellDataQueue();

        // Prepare the measurement mode
        PrepareMeasurementMode(oState);

        // Run the ratio measurement
        FluorescenceRatioLabel oNewRef
          = oRatioMeas.RunOptimalRatioLabelMeasurement(oState, m_Actions);

        // new Reference label
        if (oNewRef != null) {
          // The optimisation may choose another label as reference; it replaces the reference
          // copy.
          m_RefLabel = oNewRef.Clone() as FluorescenceRatioLabel;
        }
      }
      return true;
    }
    #endregion

    #region Measurement

    protected override bool RunBeforeMeasurement(IRunState oState) {
      Logging.Info("CHECKS before Fluorescence Measurement");

      IChecking oCheck = oState.Reader.Checking;
      oCheck.DefaultChecksBeforeMeasurement(
        "FI"
        , ScriptBase.ReadingMode.ToString().ToUpper());

      // update variables for kinetic runs when using stacker
      if (oState.KineticState.RunKineticAsStackerKinetic || oState.StackerRun) {
        // update zposition for kinetic runs
        if (oState.KineticState.CurrentCycle > 0) {
          // In case of bottom reading and a lab reference a UWG .. null
          if (ScriptBase.ReadingMode.ToString().ToUpper() ==
                "BOTTOM" &&
                m_RefLabel.ZPosition != null)
            m_RefLabel.ZPosition = null;

          // we need to update zposition in case of mode manual, off or positional-manual
          if (m_RefLabel.ZPosition != null) {
            if (m_RefLabel.ZPosition.Mode == ZPositionMode.Off ||
                m_RefLabel.ZPosition.Mode == ZPositionMode.PositionalManual) {
              m_RefLabel.ZPosition.Mode = ZPositionMode.Manual;
            }

            if (m_RefLabel.ZPosition.Mode == ZPositionMode.Manual) {
              m_RefLabel.ZPosition.ZPosition
                  = oState.KineticState.CurrentPlateSettings.PrepareSettings
                                                            .GetZPositionAt(m_RefLabel.ScriptBase.Name);
            }
          }

          // for kinetic measurements obtain optimal z position and store it
          //   within each cycle run
          // update gain for kinetic runs
          if (m_RefLabel.Gain.Mode != GainMode.Manual) {
            m_RefLabel.Gain.Mode = GainMode.Manual;
          }

          if (m_RefLabel.Gain.Mode == GainMode.Manual) {
            m_RefLabel.Gain.Gain
                = oState.KineticState.CurrentPlateSettings.PrepareSettings
                                                          .GetGainAt(m_RefLabel.ScriptBase.Name);
          }
        }
        // for kinetic measurements obtain optimal z position and store it
        //   within cycle run 0 and init with master definitions for other
        //   cycle runs
        else {
          // In case of bottom reading and a lab reference a UWG .. null
          if (ScriptBase.ReadingMode.ToString().ToUpper() ==
                "BOTTOM" &&
                m_RefLabel.ZPosition != null)
            m_RefLabel.ZPosition = null;

          // we need to update zposition in case of mode manual, off or positional-manual
          if (m_RefLabel.ZPosition != null) {
            if (m_RefLabel.ZPosition.Mode == ZPositionMode.Off ||
                m_RefLabel.ZPosition.Mode == ZPositionMode.PositionalManual) {
              m_RefLabel.ZPosition.ZPosition = null;
            }
          }

          if (m_RefLabel.Gain.Mode != GainMode.Manual) {
            m_RefLabel.Gain.Gain = FluorescenceOptimalGainMeasurement.DefaultGain;
          }
          // OriginalGain 0 makes StartAutoGainCycle record a fresh starting gain.
          m_RefLabel.Gain.OriginalGain = 0;

          // set zposition and gain within labels
          if (ReferenceReadingAction != null) {
            FluorescenceRatioReadingAction fluReadingAction
              = ReferenceReadingAction as FluorescenceRatioReadingAction;

            foreach (ReadingLabel oLabel in fluReadingAction.ScriptBase.ReadingLabels) {
              // In case of bottom reading and a lab reference a UWG .. null
              if (ScriptBase.ReadingMode.ToString().ToUpper() ==
                    "BOTTOM" &&
                    oLabel.ZPosition != null)
                oLabel.ZPosition = null;

              // we need to update zposition in case of mode manual, off or positional-manual
              if (oLabel.ZPosition != null) {
                if (oLabel.ZPosition.Mode != ZPositionMode.Manual) {
                  oLabel.ZPosition.ZPosition = null;
                }
                else {
                  oState.KineticState.CurrentPlateSettings.PrepareSettings
                                        .SetZPositionAt(oLabel.Name, (int)oLabel.ZPosition.ZPosition);
                }
              }

              // update gains
              if (oLabel.Gain.Mode != GainMode.Manual) {
                oLabel.Gain.Gain = FluorescenceOptimalGainMeasurement.DefaultGain;
              }
              else {
                oState.KineticState.CurrentPlateSettings.PrepareSettings
                                                        .SetGainAt(oLabel.Name, oLabel.Gain.Gain);
              }

              // no orig gain usage
              oLabel.Gain.OriginalGain = 0;
            }
          }

          // save current gain
          m_iOptimizationStartGain = FluorescenceOptimalGainMeasurement.DefaultGain;
        }
      }

      // Z position optimization step
      IPosition oPosition = oState.Reader.Position;
      if (oPosition != null) {
        StringRange posFilter = oPosition.GetPositions("FIL");
        if (posFilter.Exists("Z")) {
          if (ScriptBase.ReadingMode.ToString().ToUpper()
              != "BOTTOM") {
            if (!RunOptimizeZPositionBeforeMeasurement(oState)) {
              return false;
            }
          }
          else {
            RunOptimizeZPositionForBottomBeforeMeasurement(oState, Actions);

            if (oState.KineticState.RunKineticAsStackerKinetic &&
                oState.KineticState.CurrentCycle == 0) {
              oState.KineticState.CurrentPlateSettings.PrepareSettings
                  .SetZPositionAt(
                    m_RefLabel.ScriptBase.Name,
                    (int) m_RefLabel.ZPosition.ZPosition);
            }
          }
        }
        else {
          m_RefLabel.ZPosition = null;
        }
      }
      else {
        m_RefLabel.ZPosition = null;
      }

      // RefGain optimization step
      IRefGain refGainObject = oState.Reader.RefGain;
      // Ratio label optimisation runs before gain optimisation, so gain is optimised on the chosen
      // reference label.
      if (refGainObject != null) {
        if (!RunOptimizeRatioLabelBeforeMeasurement(oState)) {
          return false;
        }
      }
      
      // Gain optimization step
      IGain gainObject = oState.Reader.Gain;
      if (gainObject != null) {
        if (!RunOptimizeGainBeforeMeasurement(oState)) {
          return false;
        }
      }
      else {
        // Without a gain object the reference has no gain; the code after this does not read the
        // reference gain.
        m_RefLabel.Gain = null;
      }
      
      return true;
    }

    protected override void RunAfterMeasurement(IRunState oState) {
      // In a stacker kinetic the checks after the measurement run only after the last cycle.
      if (oState.KineticState.RunKineticAsStackerKinetic &&
          !oState.KineticState.IsLastCycle) {
          // we don't need to perform the checks after the measurement when
          //    using kinetic runs with stacker as the checks can be performed
          //    before the next cycle run starts
          return;
      }

      Logging.Info("CHECKS after Fluorescence Measurement");

      IChecking oCheck = oState.Reader.Checking;
      oCheck.DefaultChecksAfterMeasurement("FI"
        , ScriptBase.ReadingMode.ToString().ToUpper());
    }
    /// <summary>
    /// Calculate the z position to prepare the measurement after plate in
    /// </summary>
    /// <param name="actionList">List of measurement actions</param>
    /// <returns>false in case of non valid device configuration</returns>
    protected override bool RunBeforeRangeMeasurement(IRunState oState, IActionList actionList) {
      bool ret = base.RunBeforeRangeMeasurement(oState, actionList);
      //---------------------------------------------------------
      //!!! because all HW->HL work should be done in optimal Z measurement
      //    also other work should be placed in RunBeforeMeasurement !!!
      return ret;
    }

    #endregion Measurement
  }
}
