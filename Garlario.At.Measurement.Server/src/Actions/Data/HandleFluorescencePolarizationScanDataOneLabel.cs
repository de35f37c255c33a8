/*
 * Reads the result dictionary of a one-label fluorescence polarization scan into a measurement
 * well record, replacing the header, signal and value reads of its base class. The header step is
 * the one that checks required keys: it throws when any is missing, then records label, filters,
 * alignment, optional Z position and gain, and keeps the zero-based label index. Signal and value
 * reads are lenient, leaving outputs null for absent keys, and select X or Y channel keys from
 * that stored index, so the header must be read first.
 */
using System;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    internal class HandleFluorescencePolarizationScanDataOneLabel : HandleFluorescencePolarizationScanData
    {
        /// <summary>
        /// Zero-based label index written by HandleFPScanDataHeader; before that call it is 0, so
        /// the X-channel keys are used.
        /// </summary>
        private int m_iLabel;

        /// <summary>
        /// All arguments are handed to the base constructor unchanged.
        /// </summary>
        public HandleFluorescencePolarizationScanDataOneLabel(
            MeasurementWellData oWellData,
            Dictionary<string, object> dataArray,
            MeasurementLogging oLogging,
            int iRangeMeasurementLoop)
            : base(oWellData, dataArray, oLogging, iRangeMeasurementLoop)
        {
        }

        public override void HandleFPScanDataHeader(out int iLabel, out int iExFilter, out int iEmFilter, out string sAlignment)
        {
            CheckDictionaryFPScanDataHeader(out iLabel, out iExFilter, out iEmFilter, out sAlignment);

            // Label numbers from the scan are 1-based; label 1 maps to ReadingAction[0], which
            // must be a FluorescenceRatioLabel or Name is read from null.
            FluorescenceRatioLabel oRatioLabel = m_oWellData.ReadingAction[iLabel - 1] as FluorescenceRatioLabel;
            m_oWellData.DataName = oRatioLabel.Name;
            // Example: label 1 in range loop 1 gives LabelId 1; label 2 in loop 2 gives 3.
            m_oWellData.LabelId = iLabel + (m_iRangeMeasurementLoop - 1);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.LABEL", iLabel);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EXFILTER", iExFilter);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.EMFILTER", iEmFilter);
            m_oWellData.DataDictionary.Add("SCAN.HEADER.FILTER.ALIGNMENT", sAlignment);

            String info = string.Format("Scan Label={0}  with ExFilter={1} / EmFilter={2}", iLabel, iExFilter, iEmFilter);
            m_oLogging.Info(info);

            // Both checks are needed: the label may flag a Z position whose nullable value is
            // still empty, and then no key is added.
            if (oRatioLabel.IsZPositionValid)
            {
                int zPosition = -1;
                if (oRatioLabel.ZPosition.ZPosition != null)
                {
                    zPosition = oRatioLabel.ZPosition.ZPosition.Value;
                    m_oWellData.DataDictionary.Add("SCAN.HEADER.ZPOSITION", zPosition);
                }
            }

            // Gain is stored only when the label says a gain is defined.
            if (oRatioLabel.IsGainValid)
            {
                int gain = oRatioLabel.Gain.Gain;
                m_oWellData.DataDictionary.Add("SCAN.HEADER.GAIN", gain);
            }

            // From here on the label is a zero-based index, both in the out value and in m_iLabel.
            iLabel = iLabel - 1;
            m_iLabel = iLabel;
        }

        /// <summary>
        /// Throws a missing-result exception naming the first absent header key; the -1 defaults
        /// only matter if the casts below are reached, which they are not on a missing key.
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
                // Alignment from the scan is kept for label 1 and overwritten for every higher
                // label.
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
        /// Success depends only on the ticker key; measurement counts may be absent and stay null,
        /// and the reference output is never filled.
        /// </summary>
        protected override bool CheckDictionaryFPScanSignalData(out int[] intMeasData, out int[] intRefData, out int[] intTickerData)
        {
            object value;
            bool bRetValue = false;
            intMeasData = null;
            intRefData = null;
            intTickerData = null;

            // Chooses MEAS_X for label index 0 and MEAS_Y for index 1 or more.
            String sMeasChannel = "FLUO.SCAN.SIGNAL.MEAS_X.COUNTS";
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
        /// Reads raw and processed values with their means and deviations for one channel, each
        /// optional; a boxed non-double under a mean or deviation key makes the unboxing throw.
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

            // The suffix is appended before the .RAW, .MEAN and .STD parts, e.g.
            // FLUO.SCAN.SIGNAL.VALUE_X.STD for label index 0.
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
