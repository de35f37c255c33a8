/*
 * Copies absorbance scan results from a raw key/value dictionary into a well's data record. Each
 * public Handle method calls a Check method that reads "ABS.SCAN..." entries from the input
 * dictionary. A missing required entry makes that Check method throw a MeasurementException. The
 * Handle method then logs the values and stores them in the well's DataDictionary under matching
 * "SCAN..." keys. The header step turns the one-based label into the well's data name and label id
 * and returns a zero-based index, which the signal step expects for looking up the reading action
 * that owns the tickers. The class only reads the input dictionary, and the validation step
 * reports whether the run should be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.At.Common;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    internal class HandleAbsorbanceScanData
    {
        #region Member variables

        /// <summary>
        /// Target of every step: each Handle method writes its results into this well's
        /// DataDictionary, and the header step also sets its DataName and LabelId.
        /// </summary>
        protected MeasurementWellData m_oWellData;
        /// <summary>
        /// Raw scan results keyed by "ABS.SCAN..." names. It is only read here, through
        /// TryGetValue.
        /// </summary>
        protected Dictionary<string, object> m_oDataArray;
        protected MeasurementLogging m_oLogging;

        protected string m_sValidationError;
        public string ValidationError
        {
            get { return m_sValidationError; }
            set { m_sValidationError = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Create a class for scan data handling
        /// </summary>
        /// <param name="oWellData"></param>
        /// <param name="dataArray"></param>
        /// <param name="oLogging"></param>
        public HandleAbsorbanceScanData(MeasurementWellData oWellData, Dictionary<string, object> dataArray, MeasurementLogging oLogging)
        {
            // init member variables
            m_oWellData = oWellData;
            m_oDataArray = dataArray;
            m_oLogging = oLogging;

        }

        #endregion

        #region Filter, Scan Information

        /// <summary>
        /// handle the scan data header
        /// </summary>
        /// <param name="iLabel"></param>
        /// <param name="iExFilter"></param>
        public virtual void HandleAbsorbanceScanDataHeader(out int iLabel, out int iExFilter)
        {
            // Throws before any well data changes if either header entry is missing, so a failed
            // header leaves the well untouched.
            CheckDictionaryAbsorbanceScanDataHeader(out iLabel, out iExFilter);

            // update well data
            m_oWellData.DataName = m_oWellData.ReadingAction[iLabel - 1].Name;
            m_oWellData.LabelId = iLabel;

            m_oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", iLabel);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", iExFilter);

            string sMsg = String.Format("Scan Label={0}  with ExFilter={1}", iLabel, iExFilter);
            m_oLogging.Info(sMsg);

            // The out value becomes a zero-based index, so label 2 comes back as 1.
            // HandleAbsorbanceScanDataSignalRefTicker indexes ReadingAction directly with its
            // iLabel, so it needs this adjusted value rather than the raw label.
            iLabel = iLabel - 1;	// decrement by one for index handling
        }

        protected virtual void CheckDictionaryAbsorbanceScanDataHeader(out int iLabel, out int iExFilter)
        {
            // Both outputs are preset because out parameters must be assigned before the method
            // can throw.
            iLabel = -1;
            iExFilter = -1;

            // check scan information
            object oValue;
            if (m_oDataArray.TryGetValue("ABS.SCAN.HEADER.LABEL", out oValue))
            {
                // Unboxing requires the stored value to be a boxed int. Any other numeric type,
                // such as a long, throws InvalidCastException.
                iLabel = ((int)oValue);
            }
            else
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.HEADER.LABEL");
            if (m_oDataArray.TryGetValue("ABS.SCAN.HEADER.EXFILTER", out oValue))
            {
                iExFilter = ((int)oValue);
            }
            else
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.HEADER.EXFILTER");
        }

        #endregion


        #region Signal 

        /// <summary>
        /// signal, reference, ticker handling
        /// </summary>
        /// <param name="intMeasData"></param>
        /// <param name="intRefData"></param>
        /// <param name="intTickerData"></param>
        /// <param name="iLabel"></param>
        public void HandleAbsorbanceScanDataSignalRefTicker(
            out int[] intMeasData, out int[] intRefData, out int[] intTickerData, int iLabel)
        {
            CheckDictionaryAbsorbanceScanDataSignalTicker(out intMeasData, out intRefData, out intTickerData);
            // The dumps read .Length, so each array must be non-null. The `as` casts in the Check
            // method give null instead of throwing when a present value is not an int array.
            m_oLogging.InfoDump("Scan Signal Measurement Counts : ", intMeasData, 0, intMeasData.Length, DumpType.IntegerData);
            m_oLogging.InfoDump("Scan Signal Reference Counts : ", intRefData, 0, intRefData.Length, DumpType.IntegerData);
            m_oLogging.InfoDump("Scan Tickers: ", intTickerData, 0, intTickerData.Length, DumpType.IntegerData);

            // set ticker
            m_oWellData.RunState.RunTickers.SetTicker(
                m_oWellData.ReadingAction[iLabel].ID,
                m_oWellData.RunState.ActiveWellName,
                new RunTicker((ulong)intTickerData[0] * 1000));
            // The same ticker is recorded a second time, under the ID of ReadingAction itself
            // rather than the indexed reading action, both for the active well.
            m_oWellData.RunState.RunTickers.SetTicker(
                m_oWellData.ReadingAction.ID,
                m_oWellData.RunState.ActiveWellName,
                new RunTicker((ulong)intTickerData[0] * 1000));

            // Take measurement and reference data from raw signals:
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intMeasData);
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", intRefData);
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TICKER", intTickerData);
        }

        private void CheckDictionaryAbsorbanceScanDataSignalTicker(out int[] intMeasData, out int[] intRefData, out int[] intTickerData) 
        {
            // check scan signal data
            object oMeasValue;
            // Unlike the header and calculation checks, a missing signal entry is reported as
            // invalid scan data rather than as a missing measurement result.
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.MEAS.COUNTS", out oMeasValue))
                throw MeasurementException.InvalidScanData("Missing ABS.SCAN.SIGNAL.MEAS.COUNTS");
            object oRefValue;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.REF.COUNTS", out oRefValue))
                throw MeasurementException.InvalidScanData("Missing ABS.SCAN.SIGNAL.REF.COUNTS");
            object oTickerValue;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TICKER", out oTickerValue))
                throw MeasurementException.InvalidScanData("Missing ABS.SCAN.SIGNAL.TICKER");

            // `as` yields null without an exception when the stored object is not an int array.
            // Type problems therefore only surface later, when the caller uses the array.
            intMeasData = (oMeasValue as int[]);
            intRefData = (oRefValue as int[]);
            intTickerData = (oTickerValue as int[]);
        }

        /// <summary>
        /// calculation
        /// </summary>
        /// <param name="dFCorr"></param>
        /// <param name="dODMax"></param>
        /// <param name="dCorrTransmission"></param>
        public void HandleAbsorbanceScanDataCalc(out double dFCorr, out double dODMax, out double dCorrTransmission)
        {
            // All three calculation values are required. The Check method throws on the first one
            // it finds missing, before anything is logged or stored.
            CheckDictionaryAbsorbanceScanDataCalc(out dFCorr, out dODMax, out dCorrTransmission);
            string sMsg = String.Format("Abs.Calculation : F[corr]={0} OD[max]={1} Transmission[corr]={2}",
                dFCorr, dODMax, dCorrTransmission);
            m_oLogging.Info(sMsg);

            // Store the data in the well data dictionary 
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.FCORR", dFCorr);
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.ODMAX", dODMax);
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.CORRTRANSMISSION", dCorrTransmission);
        }

        private void CheckDictionaryAbsorbanceScanDataCalc(out double dFCorr, out double dODMax, out double dCorrTransmission) 
        {
            // check scan signal data
            object oFCorrValue;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.CALC.FCORR", out oFCorrValue))
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.FCORR");
            object oODMaxValue;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.CALC.ODMAX", out oODMaxValue))
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.ODMAX");
            object oCorrTransmissionValue;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION", out oCorrTransmissionValue))
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION");

            // Each value must be a boxed double. A boxed float or int throws InvalidCastException
            // here.
            dFCorr = (double)oFCorrValue;
            dODMax = (double)oODMaxValue;
            dCorrTransmission = (double)oCorrTransmissionValue;
        }

        /// <summary>
        /// transmission
        /// </summary>
        /// <param name="dTransmissions"></param>
        /// <param name="dTransmissionMean"></param>
        /// <param name="dTransmissionStd"></param>
        /// <param name="dODValue"></param>
        public void HandleAbsorbanceScanDataTransmission(   out double[] dTransmissions, 
                                                            out double? dTransmissionMean, 
                                                            out double? dTransmissionStd,
                                                            out double? dODValue)
        {

            CheckDictionaryAbsorbanceScanDataTransmission(out dTransmissions, out dTransmissionMean, out dTransmissionStd, out dODValue);

            // log and retrieve data for next calculations
            if(dTransmissions != null)
                m_oLogging.InfoDump("Transmission Values : ", dTransmissions, 0, dTransmissions.Length, DumpType.DoubleData);
            // The log line is written only when both mean and std are present. Log10 of the mean
            // turns 0.1 into -1, 0 into negative infinity and a negative mean into NaN.
            if (dTransmissionMean.HasValue && dTransmissionStd.HasValue)
            {
                string sMsg = String.Format("Transmission Mean = {0}  log(Mean) = {1}  Std = {2}",
                    dTransmissionMean, Math.Log10((double)dTransmissionMean), dTransmissionStd);
                m_oLogging.Info(sMsg);

            }
            m_oLogging.Info("OD Value = " + dODValue.ToString());

            // Transmissions, mean and std are optional and are stored only when present. The OD
            // value, which the Check method requires to exist as a key, is always stored.
            if (dTransmissions != null)
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.TRANSMISSION", dTransmissions);

            if (dTransmissionMean.HasValue)
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.MEAN", dTransmissionMean);
            if (dTransmissionStd.HasValue)
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.STD", dTransmissionStd);
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.OD", dODValue);
        }

        private void CheckDictionaryAbsorbanceScanDataTransmission(out double[] dTransmissions, 
                                                            out double? dTransmissionMean, 
                                                            out double? dTransmissionStd,
                                                            out double? dODValue) 
        {
            // check scan results
            object oTransmissionsValue;
            // The return values of these three lookups are ignored on purpose. A missing key
            // leaves the object null, which the casts below turn into a null array or an empty
            // nullable.
            m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES", out oTransmissionsValue);
            object oMeanValue;
            m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN", out oMeanValue);
            object oStdValue;
            m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.STD", out oStdValue);
            object oODValue;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.OD.VALUE", out oODValue))
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.OD.VALUE");

            dTransmissions = (oTransmissionsValue as double[]);
            // Casting object to double? maps null to no value and unboxes a boxed double. A
            // present value of any other type throws InvalidCastException.
            dTransmissionMean = (double?)oMeanValue;
            dTransmissionStd = (double?)oStdValue;
            dODValue = (double?)oODValue;
        }

        /// <summary>
        /// validation
        /// </summary>
        /// <param name="sFullScanValid"></param>
        /// <param name="sScanValidation"></param>
        /// <returns></returns>
        public bool HandleAbsorbanceScanDataValidation(out string sFullScanValid, out string[] sScanValidation)
        {
            // Nothing here throws on missing keys. An absent summary arrives as null, and the
            // details stay null too.
            CheckDictionaryAbsorbanceScanDataValidation(out sFullScanValid, out sScanValidation);

            // A true result means the caller should cancel. It can only become true when the
            // summary is not "VALID" and the details contain a cancelling entry.
            bool bReturnValue = false;
            m_oLogging.Info("Scan Validation Summary Result = " + sFullScanValid);

            // Set the scan validation result in the well data
            m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sFullScanValid);
            if (sScanValidation != null)
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", sScanValidation);

            // This comparison is ordinal-sensitive against "VALID", so any other text, including
            // different casing, counts as not valid. A null summary also counts as not valid, and
            // with no details it does not cancel the run.
            if (String.Compare(sFullScanValid, "VALID") != 0)
            {
                bReturnValue = CancelBecauseValidationDetails(sScanValidation);
            }
            return bReturnValue;
        }

        private void CheckDictionaryAbsorbanceScanDataValidation(out string sFullScanValid, out string[] sFullScanValidation)
        {
            sFullScanValid = null;
            sFullScanValidation = null;

            // check scan result validation information
            object oValue;
            // Details are read only when a summary entry exists. Details supplied without a
            // summary are ignored and left null.
            if (m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION", out oValue))
            {
                sFullScanValid = ((string)oValue);
                if (m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", out oValue))
                {
                    // A details value that is not a string array becomes null, which the caller
                    // treats as having no details.
                    sFullScanValidation = (oValue as string[]);
                }
            }
        }

        /// <summary>
        /// Returns true on the first detail entry that is not "VALID" and contains "SIGNAL OVER",
        /// "LAMP OVER" or "LAMP DROP OUT". For example, {"VALID", "SIGNAL OVER RANGE"} gives true,
        /// while {"SIGNAL LOW"} gives false, and null or empty input gives false.
        /// </summary>
        protected static bool CancelBecauseValidationDetails(string[] sScanValidation)
        {
            bool bReturnValue = false;
            if (sScanValidation != null && sScanValidation != null)
            {
                for (int i = 0; i < sScanValidation.Length; ++i)
                {
                    // Entries equal to "VALID" are skipped. A null entry throws
                    // NullReferenceException on CompareTo.
                    if (sScanValidation[i].CompareTo("VALID") != 0)
                    {
                        if ((sScanValidation[i].Contains("SIGNAL OVER")) ||
                            (sScanValidation[i].Contains("LAMP OVER")) ||
                            (sScanValidation[i].Contains("LAMP DROP OUT")))
                        {
                            bReturnValue = true;
                            // Stops at the first cancelling entry, since one is enough to decide
                            // the result.
                            break;
                        }
                    }
                }
            }
            return bReturnValue;
        }

        #endregion
    }

}
