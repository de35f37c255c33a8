/*
 * Reads the result dictionary of a one-label fluorescence polarization scan into a G-factor
 * calibration well record, following the same steps as the base class it derives from.
 * HandleFPScanDataHeader reads and checks the header keys, copies label, filters, alignment,
 * optional Z position and gain into the well's data dictionary, and stores the zero-based label
 * index. The signal and value reads use that index to pick X-channel keys for the first label and
 * Y-channel keys for any later one, so the header must be handled before them.
 */
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    internal class HandleFPGFactorScanDataOneLabel : HandleFluorescencePolarizationScanDataOneLabel
    {
        /// <summary>
        /// Zero-based label index set by HandleFPScanDataHeader; it is separate from the base's
        /// private field of the same name, and until the header runs it stays 0, which selects the
        /// X keys.
        /// </summary>
        private int m_iLabel;

        /// <summary>
        /// Only the well record type differs from the base constructor; all arguments are passed
        /// straight through.
        /// </summary>
        public HandleFPGFactorScanDataOneLabel(
            GFactorCalibrationWellData oWellData,
            Dictionary<string, object> dataArray,
            MeasurementLogging oLogging,
            int iRangeMeasurementLoop)
            : base(oWellData, dataArray, oLogging, iRangeMeasurementLoop)
        {
        }

        public override void HandleFPScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter, out string sAlignment)
        {
            CheckDictionaryFPScanDataHeader(out iLabel, out iExFilter, out iEmFilter, out sAlignment);

            // The header label is 1-based, so label 2 reads ReadingAction[1]; that entry must be a
            // FluorescenceRatioLabel, or the as-cast yields null and reading Name throws.
            FluorescenceRatioLabel oRatioLabel = m_oWellData.ReadingAction[iLabel - 1] as FluorescenceRatioLabel;
            m_oWellData.DataName = oRatioLabel.Name;
            // Offsets the label by the range loop: label 2 in loop 3 gives LabelId 2 + (3 - 1) =
            // 4.
            m_oWellData.LabelId = iLabel + (m_iRangeMeasurementLoop - 1);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", iLabel);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", iExFilter);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", iEmFilter);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.FILTER.ALIGNMENT", sAlignment);

            string info = string.Format("Scan Label={0}  with ExFilter={1} / EmFilter={2}", iLabel, iExFilter, iEmFilter);
            m_oLogging.Info(info);

            // Z position is written only when the label marks it valid and the nullable value is
            // set; the -1 default is never stored.
            if (oRatioLabel.IsZPositionValid)
            {
                int zPosition = -1;
                if (oRatioLabel.ZPosition.ZPosition != null)
                {
                    zPosition = oRatioLabel.ZPosition.ZPosition.Value;
                    m_oWellData.DataDictionary.Add("SCAN.HEADER.ZPOSITION", zPosition);
                }
            }

            if (oRatioLabel.IsGainValid)
            {
                int gain = oRatioLabel.Gain.Gain;
                m_oWellData.DataDictionary.Add("SCAN.HEADER.GAIN", gain);
            }

            // Turns the out label into a zero-based index for the caller and keeps it for channel
            // choice: label 1 becomes 0 (X), label 2 becomes 1 (Y).
            iLabel = iLabel - 1;
            m_iLabel = iLabel;
        }

        /// <summary>
        /// All four header keys are required; a missing one throws a missing-result exception, and
        /// a boxed value of another type makes the cast throw.
        /// </summary>
        protected override void CheckDictionaryFPScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter, out string sAlignment)
        {
            iLabel = -1;
            iExFilter = -1;
            iEmFilter = -1;

            object value;
            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.LABEL", out value))
            {
                iLabel = (int)value;
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.LABEL");
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.EXFILTER", out value))
            {
                iExFilter = (int)value;
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EXFILTER");
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.EMFILTER", out value))
            {
                iEmFilter = (int)value;
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.EMFILTER");
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.HEADER.FILTER.ALIGNMENT", out value))
            {
                // The dictionary alignment survives only for label 1; for any label above 1 the
                // line below replaces it.
                sAlignment = (string)value;
                if (iLabel > 1) // second label is always with perpendicular filter alignment
                    sAlignment = "PERP";
            }
            else
            {
                throw MeasurementException.MissingMeasurementResult("FLUO.SCAN.HEADER.FILTER.ALIGNMENT");
            }
        }

        /// <summary>
        /// Returns true only when the ticker array is present, whatever happens to the counts;
        /// intRefData is always returned null, and a value that is not an int[] comes back null
        /// from the as-cast.
        /// </summary>
        protected override bool CheckDictionaryFPScanSignalData(out int[] intMeasData, out int[] intRefData, out int[] intTickerData)
        {
            object value;
            bool bRetValue = false;
            intMeasData = null;
            intRefData = null;
            intTickerData = null;

            // Label index 0 reads MEAS_X counts; any higher index reads MEAS_Y.
            string sMeasChannel = "FLUO.SCAN.SIGNAL.MEAS_X.COUNTS";
            if (m_iLabel > 0)
            {
                sMeasChannel = "FLUO.SCAN.SIGNAL.MEAS_Y.COUNTS";
            }

            if (m_oDataArray.TryGetValue(sMeasChannel, out value))
            {
                intMeasData = value as int[];
                m_oLogging.InfoDump("Scan Signal Measurement Counts : ", intMeasData);
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.TICKER", out value))
            {
                intTickerData = value as int[];
                m_oLogging.InfoDump("Scan Tickers: ", intTickerData);

                bRetValue = true;
            }
            return bRetValue;
        }

        /// <summary>
        /// All six outputs are optional and stay null when their key is missing; arrays come
        /// through as-casts, while means and deviations are unboxed as double, so another boxed
        /// type throws.
        /// </summary>
        protected override void CheckDictionaryFPScanDataValue(out int[] intRawValueArray, out double? dRawValueMean, out double? dRawValueStd, out int[] intValueArray, out double? dValueMean, out double? dValueStd)
        {
            intRawValueArray = null;
            intValueArray = null;
            dRawValueMean = null;
            dValueMean = null;
            dRawValueStd = null;
            dValueStd = null;
            object value;

            // The suffix builds keys such as FLUO.SCAN.SIGNAL.VALUE_Y.RAW.MEAN for label index 1.
            string sEnding = "_X";
            if (m_iLabel > 0)
            {
                sEnding = "_Y";
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE" + sEnding + ".RAW", out value))
            {
                intRawValueArray = value as int[];
                m_oLogging.InfoDump("Scan Raw Values : ", intRawValueArray);
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE" + sEnding + ".RAW.MEAN", out value))
            {
                dRawValueMean = (double)value;
                m_oLogging.Info("Scan Raw Values Mean = " + dRawValueMean);
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE" + sEnding + ".RAW.STD", out value))
            {
                dRawValueStd = (double)value;
                m_oLogging.Info("Scan Raw Values Standard Deviation = " + dRawValueStd);
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE" + sEnding, out value))
            {
                intValueArray = value as int[];
                m_oLogging.InfoDump("Scan Values : ", intValueArray);
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE" + sEnding + ".MEAN", out value))
            {
                dValueMean = (double)value;
                m_oLogging.Info("Scan Values Mean = " + dValueMean);
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE" + sEnding + ".STD", out value))
            {
                dValueStd = (double)value;
                m_oLogging.Info("Scan Values Standard Deviation = " + dValueStd);
            }
        }
    }
}
