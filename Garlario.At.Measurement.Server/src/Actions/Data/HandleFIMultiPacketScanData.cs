using System;
using System.Collections.Generic;
using System.Text;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Server;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    /// <summary>
    /// Class <c>HandleFIMultiPacketScanData</c> is a subclass of <c>HandleFluorescenceIntensityScanData</c> class
    /// and provides an API to retrieve values from a genric dictionary that holds measurement data results
    /// of a multi packet scan.
    /// </summary>
    internal class HandleFIMultiPacketScanData : HandleFluorescenceIntensityScanData
    {
        /// <summary>
        /// Stores the number of packets of a scan instrument configuration
        /// </summary>
        private int m_nPackets;
 
        public HandleFIMultiPacketScanData(MeasurementWellData oWellData,
                                Dictionary<string, object> dataArray, MeasurementLogging oLogging, int nPackets) :
            base(oWellData, dataArray, oLogging)
        {
            // These fields repeat what the base constructor receives; m_nPackets is the only new
            // state.
            m_oWellData = oWellData;
            m_oDataArray = dataArray;
            m_oLogging = oLogging;
            // nPackets must not exceed the outer length of every scan array or the number of
            // WellIdentifiers, because each loop here indexes them by packet.
            m_nPackets = nPackets;
        }

        ///<remarks>
        /// Looks up the current values of the count of measure, reference and ticker counts from m_oDataArray
        /// from key names of FLUO.SCAN.SIGNAL.MEAS.COUNTS, FLUO.SCAN.SIGNAL.REF.COUNTS and  FLUO.SCAN.SIGNAL.TICKER
        /// respectively using 
        /// <see cref="HandleFIMultiPacketScanData.CheckDictionaryFIMultiPacketScanSignalData"/>. The method 
        /// adds these values to the current well's data dictionary using key values SCAN.SIGNAL.MEAS.COUNTS,
        /// SCAN.SIGNAL.REF.COUNTS and SCAN.SIGNAL.TICKER and stores the tickers of each packet
        /// for the given label.
        /// </remarks>
        public virtual void HandleFIMultiPacketScanSignalData(int iLabel, out int[][] intMeasData, out int[][] intRefData, out int[][] intTickerData)
        {
            // get scan data from dictionary
            bool bHaveTicker = CheckDictionaryFIMultiPacketScanSignalData(out intMeasData, out intRefData, out intTickerData);

            if (intMeasData != null)
            {
                // Dictionary.Add throws if the key is already present, so this method may run only
                // once for each well data object.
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

            // bHaveTicker is true whenever this point is reached, because the check throws when
            // the ticker is missing; the else branch is reached only when an override returns
            // false.
            if (bHaveTicker == true)
            {
                // store ticker for stack action
                int[] intTicker = null;
                for (int i = 0; i < m_nPackets; i++)
                {
                    intTicker = intTickerData[i];
                    m_oWellData.RunState.RunTickers.SetTicker(
                        m_oWellData.ReadingAction[iLabel].ID, m_oWellData.WellIdentifiers[i], new RunTicker((ulong)intTicker[0] * 1000) );
                    m_oWellData.RunState.RunTickers.SetTicker(
                        m_oWellData.ReadingAction.ID, m_oWellData.WellIdentifiers[i], new RunTicker((ulong)intTicker[0] * 1000) );
                }
            }
            else
            {
                // store ticker for stack action of current well
                m_oWellData.RunState.RunTickers.SetTicker(
                    m_oWellData.ReadingAction.ID, m_oWellData.RunState.ActiveWellName, RunTickerBase.TickCount);
            }
        }

        /// <remarks>
        /// Performs the inteneded value retrival from IDictionary (m_oDataArray) after peforming a basic data check
        /// </remarks>
        protected virtual bool CheckDictionaryFIMultiPacketScanSignalData(
        out int[][] intMeasData, out int[][] intRefData, out int[][] intTickerData
        )
        {
            bool bHaveTicker = false;
            // initialize output variables
            intMeasData = null;
            intRefData = null;
            intTickerData = null;
            

            // get scan data from dictionary
            //      signal data
            object value;
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.MEAS.COUNTS", out value) == true)
            {
                // A value of the wrong type gives null here instead of an error, and the loop
                // below then throws on the null array.
                intMeasData = value as int[][];
            }
            else
            {
                throw MeasurementException.InvalidScanData(
                    "Missing FLUO.SCAN.SIGNAL.MEAS.COUNTS");
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.REF.COUNTS", out value) == true)
            {
                intRefData = value as int[][];
            }
            else
            {
                throw MeasurementException.InvalidScanData(
                    "Missing FLUO.SCAN.SIGNAL.REF.COUNTS");
            }

            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.TICKER", out value) == true)
            {
                intTickerData = value as int[][];
                bHaveTicker = true;
            }
            else
            {
                throw MeasurementException.InvalidScanData(
                    "Missing FLUO.SCAN.SIGNAL.TICKER");
            }

            string sInfo;
            for (int p = 0; p < m_nPackets; p++)
            {
                int[] intMeas = intMeasData[p];
                int[] intRef = intRefData[p];
                int[] intTicker = intTickerData[p];
                
                sInfo = String.Format("Scan Signal Measurement Counts [Packet={0} Well={1}]: ", p, m_oWellData.WellIdentifiers[p]);
                // Each packet's measurement, reference and ticker arrays are logged with its well
                // identifier; packet p belongs to WellIdentifiers[p].
                m_oLogging.InfoDump(sInfo, intMeas, 0, intMeas.Length, DumpType.IntergerType, 12);
                sInfo = String.Format("Scan Signal Reference Counts [Packet={0} Well={1}]: ", p, m_oWellData.WellIdentifiers[p]);
                m_oLogging.InfoDump(sInfo, intRef, 0, intRef.Length, DumpType.IntergerType, 12);
                sInfo = String.Format("Scan Tickers [Packet={0}  Well={1}]: ", p, m_oWellData.WellIdentifiers[p]);
                m_oLogging.InfoDump(sInfo, intTicker, 0, intTicker.Length, DumpType.IntergerType, 12);
            }
			
            return bHaveTicker;
        }


        /// <remarks>
        /// Looks up the current values of the raw value counts, raw value mean & raw value std, value,
        /// value mean and value std from m_oDataArray from key names of FLUO.SCAN.SIGNAL.VALUE.RAW,
        /// FLUO.SCAN.SIGNAL.VALUE.MEAN.RAW, FLUO.SCAN.SIGNAL.VALUE.STD.RAW, FLUO.SCAN.SIGNAL.VALUE,
        /// FLUO.SCAN.SIGNAL.VALUE.MEAN and FLUO.SCAN.SIGNAL.VALUE.STD respectively
        /// using <see cref="HandleFIMultiPacketScanData.CheckDictionaryFIMultiPacketScanDataValue"/>. The method 
        /// adds these values to the current well's data dictionary using key values SCAN.SIGNAL.RAW.VALUE,
        /// SCAN.SIGNAL.RAW.VALUE.MEAN, SCAN.SIGNAL.RAW.VALUE.STD, SCAN.SIGNAL.VALUE, SCAN.SIGNAL.VALUE.MEAN and
        /// SCAN.SIGNAL.VALUE.STD.
        /// </remarks>
        public virtual void HandleFIMultiPacketScanDataValue()
        {
            // get scan data from dictionary
            int[][] intRawValueArray;
            double[] dRawValueMean;
            double[] dRawValueStd;
            int[][] intValueArray;
            double[] dValueMean;
            double[] dValueStd;
            CheckDictionaryFIMultiPacketScanDataValue(out intRawValueArray, out dRawValueMean, out dRawValueStd, out intValueArray, out dValueMean, out dValueStd);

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

        protected virtual void CheckDictionaryFIMultiPacketScanDataValue(
        out int[][] intRawValueArray, out double[] dRawValueMean, out double[] dRawValueStd,
        out int[][] intValueArray, out double[] dValueMean, out double[] dValueStd
        )
        {
            // initialize output variables
            intRawValueArray = null;
            intValueArray = null;
            dRawValueMean = null;
            dValueMean = null;
            dRawValueStd = null;
            dValueStd = null;

            // get scan data from dictionary
            //      raw values
            object value;
            // The raw values and all mean and standard deviation arrays are optional; only the
            // final values are required.
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.RAW", out value))
            {
                intRawValueArray = value as int[][];
            }

            //      raw values mean/std
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.MEAN.RAW", out value))
            {
                dRawValueMean = value as double[];
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.STD.RAW", out value))
            {
                dRawValueStd = value as double[];
            }

            //      final values
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE", out value))
            {
                intValueArray = value as int[][];
            }
            else
            {
                throw MeasurementException.InvalidScanData(
                    "Missing FLUO.SCAN.SIGNAL.VALUE");
            }
            
            //      final values mean/std
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.MEAN", out value))
            {
                dValueMean = value as double[];
            }
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALUE.STD", out value))
            {
                dValueStd = value as double[];
            }

            string sInfo;
            string sInfo2;
            int[] intRawValue = null;
            int[] intValue = null;

            for (int p = 0; p < m_nPackets; p++)
            {
                if (intRawValueArray != null)
                {
                    intRawValue = intRawValueArray[p];
                    sInfo = String.Format("Scan Raw Values [Packet={0} Well={1}]: ", p, m_oWellData.WellIdentifiers[p]);
                    m_oLogging.InfoDump(sInfo, intRawValue, 0, intRawValue.Length, DumpType.IntergerType, 12);
                }
                // The mean and standard deviation are logged only when both arrays are present, so
                // one without the other is stored but not logged.
                if (dRawValueMean != null && dRawValueStd != null)
                {
                    double dMean = dRawValueMean[p];
                    double dStd = dRawValueStd[p];
                    sInfo2 = String.Format("Scan Raw Values [Packet={0} Well={1}]   Mean={2}  StdDev={3}", 
                                    p, m_oWellData.WellIdentifiers[p], dMean, dStd);
                    m_oLogging.Info(sInfo2);
                }

                if (intValueArray != null)
                {
                    intValue = intValueArray[p];
                    sInfo = String.Format("Scan Values [Packet={0} Well={1}]: ", p, m_oWellData.WellIdentifiers[p]);
                    m_oLogging.InfoDump(sInfo, intValue, 0, intValue.Length, DumpType.IntergerType, 12);
                }
                if (dValueMean != null && dValueStd != null)
                {
                    double dMean = dValueMean[p];
                    double dStd = dValueStd[p];
                    sInfo = String.Format("Scan Values [Packet={0} Well={1}]   Mean={2}  StdDev={3}", 
                                    p, m_oWellData.WellIdentifiers[p], dMean, dStd);
                    m_oLogging.Info(sInfo);
                }
            }
        }

        /// <remarks>
        /// Looks up the current values of the results like full scan validation, validation details
        /// from the IDictionary (m_oDataArray) with key names 
        /// FLUO.SCAN.SIGNAL.VALIDATION and FLUO.SCAN.SIGNAL.VALIDATION.DETAILS using 
        /// <see cref="HandleFIMultiPacketScanData.CheckDictionaryFIMultiPacketScanDataValidation"/>. 
        /// The method adds these values to the current well's data dictionary using key
        /// values SCAN.SIGNAL.VALIDATION and SCAN.SIGNAL.VALIDATION.DETAILS respectively.
        /// </remarks>
        public virtual bool HandleFIMultiPacketScanDataValidation()
        {
            // get scan data from dictionary
            string[] sFullScanValid;
            string[][] sScanValidation = null;
            // sScanValidation is only filled when the summary exists; details without a summary
            // are never stored.
            bool bCancelBecauseInvalid = CheckDictionaryFIMultiPacketScanDataValidation(out sFullScanValid, out sScanValidation);
            if (sFullScanValid != null)
            {
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sFullScanValid);
                if (sScanValidation != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", sScanValidation);
                }
            }
            return bCancelBecauseInvalid;
        }

        protected virtual bool CheckDictionaryFIMultiPacketScanDataValidation(
        out string[] sFullScanValid, out string[][] sScanValidation
        )
        {
            bool bCancelBecauseInvalid = false;
            // initialize output variables
            sScanValidation = null;
            sFullScanValid = null;
            
            // get scan data from dictionary
            object value;
            if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION", out value))
            {
                sFullScanValid = value as string[];
                // This concatenates the array object rather than its items; the loop below logs
                // the result for each packet.
                m_oLogging.Info("Scan Validation Summary Result = " + sFullScanValid);

                if (m_oDataArray.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION.DETAILS", out value))
                {
                    sScanValidation = value as string[][];
                }

                StringBuilder sbMessage = new StringBuilder(1024);
                sbMessage.AppendFormat("Scan Validation Summaries for {0} packets:", m_nPackets);

                for (int p = 0; p < m_nPackets; p++)
                {
                    sbMessage.Append(Environment.NewLine);
                    sbMessage.AppendFormat("   Summary for Well {0}: Result={1}", m_oWellData.WellIdentifiers[p], sFullScanValid[p]);

                    string sValid = sFullScanValid[p];
                    // A packet counts as failed only when its result is neither "VALID" nor
                    // "NO_VALIDATION", and then its details decide whether to cancel.
                    if (sValid.CompareTo("VALID") != 0 && sValid.CompareTo("NO_VALIDATION") != 0)
                    {
                        if (sScanValidation != null)
                        {
                            string[] sValidDetails = sScanValidation[p];
                            // Any failing packet whose details require it sets the flag; a later
                            // packet cannot clear it.
                            bCancelBecauseInvalid |= CancelBecauseValidationDetails(sValidDetails);
                        }
                    }
                }
                m_oLogging.Info(sbMessage.ToString());
            }

            return bCancelBecauseInvalid;
        }
    }
}
