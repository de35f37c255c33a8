using System;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server.Actions;


namespace Garlario.At.Measurement.Server.Actions.Data
{
  /// <summary>
  /// Handling the specific scan data of a fluorescence polarization reading
  /// </summary>
  /// <remarks>
  /// This class handles the specific scan data endpoints of fluorescence polarization scanning.
  /// </remarks>
  internal class HandleFluorescencePolarizationScanData
  {
    private const string KEY_FLUO_SCAN_HEADER_LABEL               = "FLUO.SCAN.HEADER.LABEL";
    private const string KEY_FLUO_SCAN_HEADER_EXFILTER            = "FLUO.SCAN.HEADER.EXFILTER";
    private const string KEY_FLUO_SCAN_HEADER_EMFILTER            = "FLUO.SCAN.HEADER.EMFILTER";
    private const string KEY_FLUO_SCAN_HEADER_FILTER_ALIGNMENT    = "FLUO.SCAN.HEADER.FILTER.ALIGNMENT";
    private const string KEY_FLUO_SCAN_SIGNAL_MEAS_COUNTS         = "FLUO.SCAN.SIGNAL.MEAS.COUNTS";
    private const string KEY_FLUO_SCAN_SIGNAL_REF_COUNTS          = "FLUO.SCAN.SIGNAL.REF.COUNTS";
    private const string KEY_FLUO_SCAN_SIGNAL_TICKER              = "FLUO.SCAN.SIGNAL.TICKER";
    private const string KEY_FLUO_SCAN_CALIBRATION_TYPE           = "FLUO.SCAN.CALIBRATION.TYPE";
    private const string KEY_FLUO_SCAN_CALIBRATION_VALUE          = "FLUO.SCAN.CALIBRATION.VALUE";
    private const string KEY_FLUO_SCAN_SIGNAL_VALUE_RAW           = "FLUO.SCAN.SIGNAL.VALUE.RAW";
    private const string KEY_FLUO_SCAN_SIGNAL_VALUE_MEAN_RAW      = "FLUO.SCAN.SIGNAL.VALUE.MEAN.RAW";
    private const string KEY_FLUO_SCAN_SIGNAL_VALUE_STD_RAW       = "FLUO.SCAN.SIGNAL.VALUE.STD.RAW";
    private const string KEY_FLUO_SCAN_SIGNAL_VALUE               = "FLUO.SCAN.SIGNAL.VALUE";
    private const string KEY_FLUO_SCAN_SIGNAL_VALUE_MEAN          = "FLUO.SCAN.SIGNAL.VALUE.MEAN";
    private const string KEY_FLUO_SCAN_SIGNAL_VALUE_STD           = "FLUO.SCAN.SIGNAL.VALUE.STD";
    private const string KEY_FLUO_SCAN_SIGNAL_VALIDATION          = "FLUO.SCAN.SIGNAL.VALIDATION";
    private const string KEY_FLUO_SCAN_SIGNAL_VALIDATION_DETAILS  = "FLUO.SCAN.SIGNAL.VALIDATION.DETAILS";

    protected MeasurementWellData          m_oWellData;
    protected Dictionary<string, object>   m_oDataArray;
    protected MeasurementLogging           m_oLogging;
    protected string                       m_sValidationError;
    protected int                          m_iRangeMeasurementLoop;

    public int RangeMeasurementLoop
      {
        get { return m_iRangeMeasurementLoop; }
        set { m_iRangeMeasurementLoop = value; }
      }

    public string ValidationError
      {
        get { return m_sValidationError; }
        set { m_sValidationError = value; }
      }



    /// <summary>
    /// Standard constructor of the <see cref="T:Garlario.At.Measurement.Server.Actions.Data.HandleFluorescencePolarizationScanData"/> class.
    /// </summary>
    /// <param name="oWellData">
    /// The <see cref="T:Garlario.At.Measurement.Server.MeasurementWellData"/> object of the measurement run.
    /// </param>
    /// <param name="dataArray">
    /// The data dictionary array based on the current <see cref="T:Garlario.At.Measurement.Server.MeasurementWellData"/> object.
    /// </param>
    /// <param name="oLogging">
    /// The logging object for writing log information.
    /// </param>
    /// <param name="iRangeMeasurementLoop">
    /// The current measurement loop to query for regulare scan or automatic gain setting. 
    /// The main loop handles the statistic gain measurements which are all based on the same measurement data.
    /// </param>
    /// <remarks>
    /// The class serves as the base class of the fluorescence polarization data handling class family.
    /// The object is used for parsing scan measurement data. Inside the object all parsing results
    /// are stored inside a <see cref="T:Garlario.At.Common.Results.WellData"/> object ready for transfer
    /// to a client program.
    /// </remarks>
    public HandleFluorescencePolarizationScanData(MeasurementWellData oWellData, Dictionary<string, object> dataArray, MeasurementLogging oLogging, int iRangeMeasurementLoop) :
      base()
      {
        m_oWellData = oWellData;
        m_oDataArray = dataArray;
        m_oLogging = oLogging;
        m_iRangeMeasurementLoop = iRangeMeasurementLoop;
      }



    /// <summary>
    /// Reads the mandatory scan header, records it in the well data and returns the label, filters
    /// and alignment. On return iLabel is zero-based, because the out parameter is decremented at
    /// the end; the caller uses it directly as an index into ReadingAction.
    /// </summary>
    public virtual void HandleFPScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter, out string sAlignment)
      {
        //validate header of the scan data dictionary.
        CheckDictionaryFPScanDataHeader(out iLabel, out iExFilter, out iEmFilter, out sAlignment);

        // The header label is one-based, so 1 selects ReadingAction[0].
        FluorescenceRatioLabel oLabel = m_oWellData.ReadingAction[iLabel - 1] as FluorescenceRatioLabel;
        m_oWellData.DataName = oLabel.Name;
        // The label id is shifted by the range measurement loop. For example, label 2 in loop 3
        // gives LabelId 4, while loop 1 leaves the label unchanged.
        m_oWellData.LabelId = iLabel + (m_iRangeMeasurementLoop - 1);

        m_oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", iLabel);
        m_oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", iExFilter);
        m_oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", iEmFilter);
        m_oWellData.DataDictionary.Add("SCAN.HEADER.FILTER.ALIGNMENT", sAlignment);

        string sTest = string.Format("Scan Label={0}  with ExFilter={1} / EmFilter={2}", iLabel, iExFilter, iEmFilter);
        m_oLogging.Info(sTest);

        int iZPosition;
        int iGain;

        // A Z position is only stored when the label marks it valid and it actually holds a value.
        // A valid flag with a null position adds nothing.
        if (oLabel.IsZPositionValid)
          {
            if (oLabel.ZPosition.ZPosition != null)
              {
                iZPosition = oLabel.ZPosition.ZPosition.Value;
                m_oWellData.DataDictionary.Add("SCAN.HEADER.ZPOSITION", iZPosition);
              }
          }
        if (oLabel.IsGainValid)
          {
            iGain = oLabel.Gain.Gain;
            m_oWellData.DataDictionary.Add("SCAN.HEADER.GAIN", iGain);
          }

        // This turns the one-based header label into the zero-based index the caller expects. It
        // must stay after every use of iLabel above.
        iLabel--;
      }

    /// <summary>
    /// Unlike the other sections, every header key is required, and any missing one throws. Each
    /// value must be boxed as exactly int, or string for the alignment; any other boxed type throws
    /// InvalidCastException on unboxing.
    /// </summary>
    protected virtual void CheckDictionaryFPScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter, out string sAlignment)
      {
        iLabel = -1;
        iExFilter = -1;
        iEmFilter = -1;

        object oValue;
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_HEADER_LABEL, out oValue))
          {
            iLabel = (int)oValue;
          }
        else
          {
            throw MeasurementException.MissingMeasurementResult(KEY_FLUO_SCAN_HEADER_LABEL);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_HEADER_EXFILTER, out oValue))
          {
            iExFilter = (int)oValue;
          }
        else
          {
            throw MeasurementException.MissingMeasurementResult(KEY_FLUO_SCAN_HEADER_EXFILTER);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_HEADER_EMFILTER, out oValue))
          {
            iEmFilter = (int)oValue;
          }
        else
          {
            throw MeasurementException.MissingMeasurementResult(KEY_FLUO_SCAN_HEADER_EMFILTER);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_HEADER_FILTER_ALIGNMENT, out oValue))
          {
            sAlignment = (string)oValue;
          }
        else
          {
            throw MeasurementException.MissingMeasurementResult(KEY_FLUO_SCAN_HEADER_FILTER_ALIGNMENT);
          }
      }



    /// <summary>
    /// Transfers the scan data signal to proper data results available for client software.
    /// </summary>
    /// <param name="iLabel">
    /// Label number of the following statistics calculations.
    /// </param>
    /// <param name="intMeasData">
    /// As an out parameter of this method, a data array is returned containing the raw measurement counts of the current well.
    /// </param>
    /// <param name="intRefData">
    /// As an out parameter of this method, a data array is returned containing the raw reference counts of the current well.
    /// </param>
    /// <param name="intTickerData">
    /// As an out parameter of this method, a data array is returned. The array has two elements:
    /// First element contains the start time of the scan process in terms of internal MCS timer, second element contains the future time.
    /// The time shift indicates the time the scan of the current well lasted.
    /// </param>
    /// <remarks>
    /// The handling can cope with values of measurement counts, reference counts or timer data
    /// missing. This is not tolerated in the actually following data handling, but swallowing a
    /// possible exception here helps in case of debugging runs, if the scan data stems not from
    /// the either mode string of the emulator (NORMAL or MATAN) or a real reader from a file.
    /// To better help with the debug activities, this method has more rigour handling of missing
    /// data results than the regulare data implementation classes for handling result data.
    /// </remarks>
    public virtual void HandleFPScanSignalData(int iLabel, out int[] intMeasData, out int[] intRefData, out int[] intTickerData)
      {
        // Returns true only when a ticker entry was present. Missing count or ticker entries leave
        // their out arrays null, and those keys are then not added.
        bool bTicker = CheckDictionaryFPScanSignalData(out intMeasData, out intRefData, out  intTickerData);

        if (intMeasData != null)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intMeasData);
          }
        if (intRefData != null)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", intRefData);
          }
        if (intTickerData != null)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TICKER", intTickerData);
          }
        if (bTicker == true)
          {
            // The first ticker value is widened to ulong before multiplying by 1000, so the
            // product cannot overflow int. For example, 1500 becomes 1500000. The same time is set
            // on the label's own action and on the reading action.
            m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction[iLabel].ID, m_oWellData.RunState.ActiveWellName,
                                                           new RunTicker((ulong)intTickerData[0] * 1000)
                                                           );

            m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID, m_oWellData.RunState.ActiveWellName,
                                                           new RunTicker((ulong)intTickerData[0] * 1000)
                                                           );
          }
        else
          {
            // When no ticker came with the scan, only the reading action is stamped, using the
            // current tick count.
            m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID, m_oWellData.RunState.ActiveWellName,
                                                           RunTickerBase.TickCount);
          }
      }

    /// <summary>
    /// Any entry that is present is expected to be an int[], since its length is read for the log
    /// dump right after the cast.
    /// </summary>
    protected virtual bool CheckDictionaryFPScanSignalData(out int[] intMeasData, out int[] intRefData, out int[] intTickerData)
      {
        bool bTicker = false;
        intMeasData = null;
        intRefData = null;
        intTickerData = null;

        object oValue;
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_MEAS_COUNTS, out oValue))
          {
            intMeasData = oValue as int[];

            m_oLogging.InfoDump("Scan Signal Measurement Counts : ", intMeasData, 0, intMeasData.Length, DumpType.BYTE, 12);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_REF_COUNTS, out oValue))
          {
            intRefData = oValue as int[];

            m_oLogging.InfoDump("Scan Signal Reference Counts : ", intRefData, 0, intRefData.Length, DumpType.BYTE, 12);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_TICKER, out oValue))
          {
            intTickerData = oValue as int[];
            m_oLogging.InfoDump("Scan Tickers: ", intTickerData, 0, intTickerData.Length, DumpType.BYTE, 12);

            bTicker = true;
          }

        return bTicker;
      }



    public virtual void HandleFPScanCalibration()
      {
        string sCalibrationType;
        double? dCalibrationValue;

        CheckDictionaryFPScanCalibration(out sCalibrationType, out dCalibrationValue);

        // A missing type has already become "None", so this key is added whenever no type was
        // sent. It is suppressed only when a null or empty type was stored.
        if (!string.IsNullOrEmpty(sCalibrationType))
          {
            m_oWellData.DataDictionary.Add("SCAN.CALIBRATION.TYPE", sCalibrationType);
          }

        if (dCalibrationValue.HasValue)
          {
            m_oWellData.DataDictionary.Add("SCAN.CALIBRATION.VALUE", dCalibrationValue);
          }
      }

    /// <summary>
    /// Missing entries are not an error here. The type defaults to "None" and the value stays null.
    /// </summary>
    protected virtual void CheckDictionaryFPScanCalibration(out string calibrationType, out double? calibrationValue)
      {
        calibrationValue = null;

        object oValue;
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_CALIBRATION_TYPE, out oValue))
          {
            calibrationType = (string)oValue;
          }
        else
          {
            calibrationType = "None";
          }

        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_CALIBRATION_VALUE, out oValue))
          {
            // The value must be boxed as double. It is logged with the invariant culture, so the
            // decimal separator does not depend on the server locale.
            calibrationValue = (double)oValue;

            string sTest = string.Format("Scan Calibration '{0}' Factor = {1}",
                                         calibrationType, calibrationValue.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
                                        );
            m_oLogging.Info(sTest);
          }
      }



    /// <summary>
    /// Transfers the scan data values to proper data results available for client software.
    /// </summary>
    /// <remarks>
    /// The processing does not fail any more, even if one of the expected calculation values is missing inside the
    /// data structures. The missing values goes in terms of error logging and is then only reported by the resulting
    /// nulls to a client application.
    /// </remarks>
    public virtual void HandleFPScanDataValue()
      {
        int[] intRawValueArray;
        double? dRawValueMean;
        double? dRawValueStd;
        int[] intValueArray;
        double? dValueMean;
        double? dValueStd;

        CheckDictionaryFPScanDataValue(out intRawValueArray, out dRawValueMean, out dRawValueStd,
                                       out intValueArray, out dValueMean, out dValueStd);

        if (intRawValueArray != null)
          {
            // Client keys do not mirror the input keys. For example,
            // FLUO.SCAN.SIGNAL.VALUE.MEAN.RAW is published as SCAN.SIGNAL.RAW.VALUE.MEAN.
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.RAW.VALUE", intRawValueArray);
          }
        if (dRawValueMean.HasValue)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.RAW.VALUE.MEAN", dRawValueMean);
          }
        if (dRawValueStd.HasValue)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.RAW.VALUE.STD", dRawValueStd);
          }

        if (intValueArray != null)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE", intValueArray);
          }
        if (dValueMean.HasValue)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", dValueMean);
          }
        if (dValueStd.HasValue)
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.STD", dValueStd);
          }
      }

    /// <summary>
    /// All outputs start as null, so any absent key simply stays null. Present arrays must be int[]
    /// and present statistics must be boxed as double.
    /// </summary>
    protected virtual void CheckDictionaryFPScanDataValue(out int[] intRawValueArray, out double? dRawValueMean, out double? dRawValueStd,
                                                          out int[] intValueArray, out double? dValueMean, out double? dValueStd)
      {
        intRawValueArray = null;
        intValueArray = null;

        dRawValueMean = null;
        dValueMean = null;
        dRawValueStd = null;
        dValueStd = null;

        object oValue;
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALUE_RAW, out oValue))
          {
            intRawValueArray = oValue as int[];
            m_oLogging.InfoDump("Scan Raw Values : ", intRawValueArray, 0, intRawValueArray.Length, DumpType.BYTE, 12);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALUE_MEAN_RAW, out oValue))
          {
            dRawValueMean = (double)oValue;
            m_oLogging.Info("Scan Raw Values Mean = " + dRawValueMean.ToString());
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALUE_STD_RAW, out oValue))
          {
            dRawValueStd = (double)oValue;
            m_oLogging.Info("Scan Raw Values Standard Deviation = " + dRawValueStd.ToString());
          }

        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALUE, out oValue))
          {
            intValueArray = oValue as int[];
            m_oLogging.InfoDump("Scan Values : ", intValueArray, 0, intValueArray.Length, DumpType.BYTE, 12);
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALUE_MEAN, out oValue))
          {
            dValueMean = (double)oValue;
            m_oLogging.Info("Scan Values Mean = " + dValueMean.ToString());
          }
        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALUE_STD, out oValue))
          {
            dValueStd = (double)oValue;
            m_oLogging.Info("Scan Values Standard Deviation = " + dValueStd.ToString());
          }
      }



    /// <summary>
    /// Transfers the scan validation results to the available result data vector of the current well data.
    /// </summary>
    /// <returns>True, if the scan contained a reference correction error.</returns>
    /// <remarks>
    /// The general scan validation error is only copied to the final result data vector, if it is not empty.
    /// Hence a client application can detect a successful conversion by a missing key in the key:value result map.
    /// The detailed scan validation error is analysed for contribution of a reference correction error during the scan of the
    /// well. This detailled analysis is done for later use to repeat and requery a scanning of actually badly formed well.
    /// </remarks>
    public virtual bool HandleScanDataValidation()
      {
        string sFullScanValid;
        string[] sScanValidation = null;

        bool bMaxReferenceError = CheckDictionaryFPScanDataValidation(out sFullScanValid, out sScanValidation);

        // The details are only published together with a non-empty summary. Details that arrive
        // without a summary are dropped.
        if (!string.IsNullOrEmpty(sFullScanValid))
          {
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sFullScanValid);
            if (sScanValidation != null)
              {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", sScanValidation);
              }
          }
        return bMaxReferenceError;
      }

    /// <summary>
    /// Returns true only when the summary is not exactly "VALID" and at least one per-position
    /// entry mentions "LAMP OVER" or "LAMP DROP OUT". The search stops at the first such entry. A
    /// summary with no details never reports a reference error.
    /// </summary>
    protected virtual bool CheckDictionaryFPScanDataValidation(out string sFullScanValid, out string[] sScanValidation)
      {
        object oValue;
        bool bReferenceError = false;

        sScanValidation = null;
        sFullScanValid = null;

        if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALIDATION, out oValue))
          {
            sFullScanValid = (string)oValue;
            m_oLogging.Info("Scan Validation Summary Result = " + sFullScanValid);
            if (m_oDataArray.TryGetValue(KEY_FLUO_SCAN_SIGNAL_VALIDATION_DETAILS, out oValue))
              {
                // A details value of another type becomes null, which disables the per-position
                // search.
                sScanValidation = oValue as string[];
              }
            //if the full scan is not valid, check the per position scan values for 
            //an error potentially set by a scan reference correction
            if ((string.Compare(sFullScanValid, "VALID") != 0) && (sScanValidation != null))
              {
                for (int ix = 0; ix < sScanValidation.Length; ix++)
                  {
                    if (string.Compare(sScanValidation[ix], "VALID") != 0)
                      {
                        if ((sScanValidation[ix].Contains("LAMP OVER")) || (sScanValidation[ix].Contains("LAMP DROP OUT")))
                          {
                            bReferenceError = true;
                            break;
                          }
                      }
                  }
              }
          }

        return bReferenceError;
      }
  }
}
