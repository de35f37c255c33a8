/*
 * Copies one fluorescence scan's results from the raw key/value dictionary into the well data's
 * DataDictionary, logging each item on the way. Each public Handle method calls a protected
 * virtual CheckDictionary method that reads the "FLUO.SCAN.*" entries and throws a
 * MeasurementException when a required one is missing. The Handle method then adds what was found
 * under the matching "SCAN.*" key. Overriding a Check method changes which inputs are required or
 * how they are read. The header handler returns a zero-based label index, which
 * HandleFluorescenceScanSignalData takes as its iLabel argument, so the header is handled first.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Garlario.At.Measurement.Server.Actions;
using Garlario.At.Common.Results;
using Garlario.At.Common;

#endregion


namespace Garlario.At.Measurement.Server.Actions.Data
{
    internal class HandleFluorescenceIntensityScanData
    {
        /// <summary>
        /// Destination of every handler: results go into its DataDictionary, and the header also
        /// sets its name and label id.
        /// </summary>
        protected MeasurementWellData m_oWellData;
        /// <summary>
        /// Source dictionary of scan results; it is only read here, never changed.
        /// </summary>
        protected Dictionary<string, object> m_oDataArray;
        protected MeasurementLogging m_oLogging;
        protected string m_sValidationError;
        protected int m_iRangeMeasurementLoop;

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
        /// Keeps the references as passed; nothing is read until a Handle method is called.
        /// </summary>
        public HandleFluorescenceIntensityScanData(MeasurementWellData oWellData, Dictionary<string, object> dataArray, MeasurementLogging oLogging)
        {
            m_oWellData = oWellData;
            m_oDataArray = dataArray;
            m_oLogging = oLogging;
        }

        /// <summary>
        /// Reads the required header values, names the well data after the addressed ratio label,
        /// stores the header and optional Z position and gain, and hands back the label as a
        /// zero-based index.
        /// </summary>
        public virtual void HandleFluorescenceScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter)
        {
            this.CheckDictionaryFluorescenceScanDataHeader(out iLabel, out iExFilter, out iEmFilter);
            // The incoming label is one-based: label 2 selects ReadingAction[1]. The element must
            // be a FluorescenceRatioLabel, or ratioLabel is null and the next line throws.
            FluorescenceRatioLabel ratioLabel = m_oWellData.ReadingAction[iLabel - 1] as FluorescenceRatioLabel;
            m_oWellData.DataName = ratioLabel.Name;
            m_oWellData.LabelId = iLabel;

            //Add result
            m_oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", iLabel);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", iExFilter);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", iEmFilter);

            //Info to user
            string strLog = string.Format("Scan Label={0}  with ExFilter={1} / EmFilter={2}", iLabel, iExFilter, iEmFilter);
            m_oLogging.Info(strLog);

            // Z position is stored only when the label marks it valid and it actually holds a
            // value.
            if (ratioLabel.IsZPositionValid)
            {
                int? oPosition = ratioLabel.ZPosition.ZPosition;
                if (oPosition.HasValue)
                {
                    int iZPosition = ratioLabel.ZPosition.ZPosition.Value;
                    m_oWellData.DataDictionary.Add("SCAN.HEADER.ZPOSITION", iZPosition);
                }
            }

            if (ratioLabel.IsGainValid)
            {
                int iGain = ratioLabel.Gain.Gain;
                m_oWellData.DataDictionary.Add("SCAN.HEADER.GAIN", iGain);
            }

            //Remove label shift.    
            iLabel = iLabel - 1;
        }

        /// <summary>
        /// All three header keys are required; each boxed value must be an int, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected virtual void CheckDictionaryFluorescenceScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter)
        {
            iLabel = -1;
            iExFilter = -1;
            iEmFilter = -1;

            object oResult;
            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.LABEL", out oResult))
            {
                iLabel = (int)oResult;
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.LABEL");
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.EXFILTER", out oResult))
            {
                iExFilter = (int)oResult;
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EXFILTER");
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.EMFILTER", out oResult))
            {
                iEmFilter = (int)oResult;
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EMFILTER");
            }
        }

        /// <summary>
        /// iLabel must be the zero-based index returned by HandleFluorescenceScanDataHeader; it
        /// selects the reading action that receives the per-label ticker.
        /// </summary>
        public virtual void HandleFluorescenceScanSignalData(int iLabel, out int[] intMeasData, out int[] intRefData, out int[] intTickerData)
        {
            bool isTicker = this.CheckDictionaryFluorescenceScanSignalData(out intMeasData, out intRefData, out intTickerData);

            //Add result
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

            //Set Ticker for each definde result action id.
            if (isTicker)
            {
                //Write ticker for 2 actions, for documentation and for acquisition-calculationTime
                m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction[iLabel].ID,
                                                            m_oWellData.RunState.ActiveWellName,
                                                            new RunTicker((ulong)intTickerData[0] * 1000)); //from µs into ns.

                m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID,
                                                            m_oWellData.RunState.ActiveWellName,
                                                            new RunTicker((ulong)intTickerData[0] * 1000)); //from µs into ns.
            }
            else
            {
                //There is no ticker data, so the current tick count is written for the reading action.
                m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID,
                                                            m_oWellData.RunState.ActiveWellName,
                                                            RunTickerBase.TickCount);
            }
        }

        /// <summary>
        /// Measurement counts, reference counts and ticker are all required. Each value must be an
        /// int[], or the as-cast gives null and the Length read throws.
        /// </summary>
        protected virtual bool CheckDictionaryFluorescenceScanSignalData(out int[] intMeasData, out int[] intRefData, out int[] intTickerData)
        {
            object oResult;
            bool isTicker = false;
            intMeasData = null;
            intRefData = null;
            intTickerData = null;

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.MEAS.COUNTS", out oResult))
            {
                intMeasData = oResult as int[];
                m_oLogging.InfoDump("Scan Signal Measurement Counts : ", intMeasData, 0, intMeasData.Length); //Formatted
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.InvalidScanData("Missing FLUO.SCAN.SIGNAL.MEAS.COUNTS");
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.REF.COUNTS", out oResult))
            {
                intRefData = oResult as int[];
                m_oLogging.InfoDump("Scan Signal Reference Counts : ", intRefData, 0, intRefData.Length); //Formatted
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.InvalidScanData("Missing FLUO.SCAN.SIGNAL.REF.COUNTS");
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.TICKER", out oResult))
            {
                intTickerData = oResult as int[];
                m_oLogging.InfoDump("Scan Tickers: ", intTickerData, 0, intTickerData.Length);
                isTicker = true;
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.InvalidScanData("Missing FLUO.SCAN.SIGNAL.TICKER");
            }
            return isTicker;
        }

        /// <summary>
        /// The calibration type is always stored, as "None" when the source has none; the value is
        /// stored only when present.
        /// </summary>
        public virtual void HandleFluorescenceScanCalibration()
        {
            string calibrationType;
            Double? calibrationValue;

            this.CheckDictionaryFluorescenceScanCalibration(out calibrationType, out calibrationValue);

            if (!String.IsNullOrEmpty(calibrationType))
            {
                m_oWellData.DataDictionary.Add("SCAN.CALIBRATION.TYPE", calibrationType);
            }
            if (calibrationValue != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.CALIBRATION.VALUE", calibrationValue);
            }
        }

        protected virtual void CheckDictionaryFluorescenceScanCalibration(out string calibrationType, out Double? calibrationValue)
        {
            calibrationValue = null;

            object oResult;
            if (m_oDataArray.TryGetValue("FLUO.SCAN.CALIBRATION.TYPE", out oResult))
            {
                calibrationType = (String)oResult;
            }
            else
            {
                // Default used when no calibration type was delivered, so the type key is still
                // written.
                calibrationType = "None";
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.CALIBRATION.VALUE", out oResult))
            {
                // The boxed value must be a double; a boxed int or float would make this unboxing
                // throw.
                calibrationValue = (Double)oResult;
                // Invariant formatting keeps a '.' decimal separator in the log whatever the
                // server culture.
                string logStr = String.Format("Scan Calibration '{0}' Factor = {1}", calibrationType, calibrationValue.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)); //cast double to string with invariant.info
                this.m_oLogging.Info(logStr);
            }
        }

        /// <summary>
        /// Stores the raw and processed value arrays and their mean and standard deviation,
        /// skipping any the check did not find.
        /// </summary>
        public virtual void HandleFluorescenceScanDataValue()
        {
            int[] intRawValueArray;
            int[] intValueArray;
            Double? dRawValueMean;
            Double? dRawValueStd;
            Double? dValueMean;
            Double? dValueStd;

            this.CheckDictionaryFluorescenceScanDataValue(out intRawValueArray, out dRawValueMean, out dRawValueStd, out intValueArray, out dValueMean, out dValueStd);

            //Add result
            if (intRawValueArray != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.RAW.VALUE", intRawValueArray);
            }
            if (dRawValueMean != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.RAW.VALUE.MEAN", dRawValueMean);
            }
            if (dRawValueStd != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.RAW.VALUE.STD", dRawValueStd);
            }

            if (intValueArray != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE", intValueArray);
            }
            if (dValueMean != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.MEAN", dValueMean);
            }
            if (dValueStd != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.STD", dValueStd);
            }
        }

        /// <summary>
        /// Only FLUO.SCAN.SIGNAL.VALUE is required; the raw array, the means and the standard
        /// deviations are optional. The raw input key "FLUO.SCAN.SIGNAL.VALUE.RAW" is stored under
        /// "SCAN.SIGNAL.RAW.VALUE", with the segments in a different order.
        /// </summary>
        protected virtual void CheckDictionaryFluorescenceScanDataValue(out int[] intRawValueArray, out Double? dRawValueMean, out Double? dRawValueStd, out int[] intValueArray, out Double? dValueMean, out Double? dValueStd)
        {
            intRawValueArray = null;
            intValueArray = null;
            dRawValueMean = null;
            dValueMean = null;
            dRawValueStd = null;
            dValueStd = null;

            object oResult;
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.RAW", out oResult))
            {
                intRawValueArray = oResult as int[];
                m_oLogging.InfoDump("Scan Raw Values : ", intRawValueArray, 0, intRawValueArray.Length); //Formatted
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.RAW.MEAN", out oResult))
            {
                dRawValueMean = (double)oResult;
                m_oLogging.Info("Scan Raw Values Mean = " + dRawValueMean.ToString());
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.RAW.STD", out oResult))
            {
                dRawValueStd = (double)oResult;
                m_oLogging.Info("Scan Raw Values Standard Deviation = " + dRawValueStd.ToString());
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE", out oResult))
            {
                intValueArray = oResult as int[];
                m_oLogging.InfoDump("Scan Values : ", intValueArray, 0, intValueArray.Length); //Formatted
            }
            else
            {
                throw Garlario.At.Measurement.Common.MeasurementException.InvalidScanData("Missing FLUO.SCAN.SIGNAL.VALUE");
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.MEAN", out oResult))
            {
                dValueMean = (double)oResult;
                m_oLogging.Info("Scan Values Mean = " + dValueMean.ToString());
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.STD", out oResult))
            {
                dValueStd = (double)oResult;
                m_oLogging.Info("Scan Values Standard Deviation = " + dValueStd.ToString());
            }
        }

        /// <returns>Withdraw measurement with lamp error</returns>
        public virtual bool HandleScanDataValidation()
        {
            // Details are stored only together with a non-empty summary, because the check reads
            // details only when a summary exists.
            string strFullScanValid;
            string[] scanValidation = null;
            bool isLampError = this.CheckDictionaryFluorescenceScanDataValidation(out strFullScanValid, out scanValidation);
            if (!String.IsNullOrEmpty(strFullScanValid))
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", strFullScanValid);
                if (scanValidation != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", scanValidation);
                }
            }
            return isLampError;
        }

        /// <summary>
        /// Without a summary nothing is read and the result is false. A summary other than "VALID"
        /// hands the details on to CancelBecauseValidationDetails.
        /// </summary>
        protected virtual bool CheckDictionaryFluorescenceScanDataValidation(out string sFullScanValid, out string[] sScanValidation)
        {
            object oResult;
            bool isLampError = false;
            sScanValidation = null;
            sFullScanValid = null;

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION", out oResult))
            {
                sFullScanValid = (string)oResult;
                m_oLogging.Info("Scan Validation Summary Result = " + sFullScanValid);

                if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION.DETAILS", out oResult))
                {
                    sScanValidation = oResult as string[];
                }
                // CompareTo returns 0 only for an equal string, so any other summary text, such as
                // "INVALID", leads to the detail check.
                if (sFullScanValid.CompareTo("VALID") != 0)
                {
                    isLampError = this.CancelBecauseValidationDetails(sScanValidation);
                }
            }
            return isLampError;
        }

        /// <summary>
        /// Returns true at the first non-"VALID" detail containing "LAMP OVER" or "LAMP DROP OUT".
        /// For {"VALID", "LAMP DROP OUT 450"} the result is true; null details give false.
        /// </summary>
        protected virtual bool CancelBecauseValidationDetails(string[] sScanValidation)
        {
            bool isCancle = false;
            if (sScanValidation != null)
            {
                for (int i = 0; i < sScanValidation.Length; i++)
                {
                    if (sScanValidation[i].CompareTo("VALID") != 0)
                    {
                        if (sScanValidation[i].Contains("LAMP OVER") || sScanValidation[i].Contains("LAMP DROP OUT"))
                        {
                            isCancle = true;
                            break;
                        }
                    }
                }
            }
            return isCancle;
        }
    }
}
