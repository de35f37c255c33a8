/*
 * Moves absorbance scan results from the raw data dictionary inherited from
 * HandleAbsorbanceScanData into the well data's DataDictionary, logging each value on the way.
 * Each public handler first calls its Check method, which looks up the raw keys, throws a
 * MeasurementException when a required key is missing, and casts the values to arrays indexed by
 * packet. The handler then branches on iPackets. With more than one packet it logs every packet
 * and stores the whole arrays. With one packet it logs and stores only the element at the
 * preferred channel. The signal, calculation, transmission and validation handlers are independent
 * of each other but share m_nPreferredChannel, m_oWellData and m_oLogging.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.Instrument.Common;
using Garlario.At.Measurement.Common;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    internal class HandleAbsorbanceScanDataMultiPacket : HandleAbsorbanceScanData
    {
        /// <summary>
        /// Zero-based packet index used whenever only one packet is handled; the constructor
        /// converts the caller's one-based channel number to it.
        /// </summary>
        private int m_nPreferredChannel;


        public HandleAbsorbanceScanDataMultiPacket( MeasurementWellData oWellData, Dictionary<string, object> dataArray, MeasurementLogging oLogging, int nPreferredChannel)
            : base( oWellData, dataArray, oLogging)
        {
            // Example: nPreferredChannel 2 gives index 1, so the second element of each packet
            // array is picked; callers must pass 1 or more, since 0 would give index -1 and every
            // single-packet lookup would throw.
            m_nPreferredChannel = nPreferredChannel - 1;
        }

        # region SIGNAL and TICKER Dictionary

        /// <summary>
        /// Logs signal, reference and ticker counts, records run tickers per well, and stores the
        /// counts; in the single-packet path the stored value is the preferred channel's int[] when
        /// present, otherwise the whole int[][] under the same key.
        /// </summary>
        public void HandleAbsorbanceScanDataSignalRefTicker( out int[][] intMeasDataPacket, out int[][] intRefDataPacket, out int[][] intTickerDataPacket, int iLabel, int iPackets )
        {
            // Throws before anything is logged or stored when measurement or ticker data is
            // missing; intRefDataPacket may come back null.
            CheckDictionaryAbsorbanceScanDataSignalTicker(out intMeasDataPacket, out intRefDataPacket, out intTickerDataPacket );

            string sLogString;

            // log at least one packet: use first valid packet as preferred:
            if (iPackets > 1)
            {
                // Packet i is paired with WellIdentifiers[i], so the identifiers must have at
                // least iPackets entries; null packets are skipped in the log.
                for (int i = 0; i < iPackets; i++)
                {
                    int[] intMeasData = intMeasDataPacket[i];
                    if (intMeasData != null)
                    {
                        sLogString = String.Format("Scan Signal Measurement Counts [Packet={0} Well={1}]: ", i, m_oWellData.WellIdentifiers[i]);
                        m_oLogging.InfoDump(sLogString, intMeasData, 0, intMeasData.Length, DumpType.CSVWithIndex, 12);
                    }

                    // The reference array is null for instruments without reference counts, so it
                    // is tested before being indexed.
                    if (intRefDataPacket != null && intRefDataPacket.Length > 0)
                    {
                        int[] intRefData = intRefDataPacket[i];
                        if (intRefData != null)
                        {
                            sLogString = String.Format("Scan Signal Reference Counts [Packet={0} Well={1}]: ", i, m_oWellData.WellIdentifiers[i]);
                            m_oLogging.InfoDump(sLogString, intRefData, 0, intRefData.Length, DumpType.CSVWithIndex, 12);
                        }
                    }                   
                    
                    int[] intTicker = intTickerDataPacket[i];
                    if (intTicker != null)
                    {
                        sLogString = String.Format("Scan Tickers [Packet={0}  Well={1}]: ", i, m_oWellData.WellIdentifiers[i]);
                        m_oLogging.InfoDump(sLogString, intTicker, 0, intTicker.Length, DumpType.CSVWithIndex, 12);
                        // The first ticker value is cast to ulong before multiplying by 1000, so
                        // the product is computed in 64 bits; e.g. 2500 gives a RunTicker of
                        // 2,500,000, set under both the label's reading action and the parent
                        // reading action.
                        m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction[iLabel].ID, m_oWellData.WellIdentifiers[i], new RunTicker((ulong)intTicker[0] * 1000));
                        m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID, m_oWellData.WellIdentifiers[i], new RunTicker((ulong)intTicker[0] * 1000));
                    }
                    else
                    {
                        // Without a ticker for this packet only the parent reading action gets
                        // one, keyed by the active well name and taken from
                        // RunTickerBase.TickCount.
                        m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID, m_oWellData.RunState.ActiveWellName, RunTickerBase.TickCount);
                    }
                }

                // must overwrite:
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intMeasDataPacket);
                // The reference key is stored here even when intRefDataPacket is null.
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", intRefDataPacket);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TICKER", intTickerDataPacket);
            }
            else
            {
                // The single-packet path reads the preferred channel's data but labels it with
                // WellIdentifiers[0].
                int[] intMeasData = intMeasDataPacket[this.m_nPreferredChannel];
                if (intMeasData != null)
                {
                    sLogString = String.Format("Scan Signal Measurement Counts [Packet={0} Well={1}]: ", this.m_nPreferredChannel, m_oWellData.WellIdentifiers[0]);
                    m_oLogging.InfoDump(sLogString, intMeasData, 0, intMeasData.Length, DumpType.CSVWithIndex, 12);

                    // copy preferred packet
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intMeasData);

                }
                else
                {
                    // do not override with invalid values
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.MEAS.COUNTS", intMeasDataPacket);
                }

                // Unlike the measurement and ticker keys, no reference key is stored at all in
                // this path when reference counts are absent.
                if (intRefDataPacket != null && intRefDataPacket.Length > 0)
                {
                    int[] intRefData = intRefDataPacket[this.m_nPreferredChannel];
                    if (intRefData != null)
                    {
                        sLogString = String.Format("Scan Signal Reference Counts [Packet={0} Well={1}]: ", this.m_nPreferredChannel, m_oWellData.WellIdentifiers[0]);
                        m_oLogging.InfoDump(sLogString, intRefData, 0, intRefData.Length, DumpType.CSVWithIndex, 12);

                        // copy preferred packet
                        m_oWellData.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", intRefData);
                    }
                    else
                    {
                        // do not override with invalid values
                        m_oWellData.DataDictionary.Add("SCAN.SIGNAL.REF.COUNTS", intRefDataPacket);
                    }
                }                
                
                // Same ticker rule as the multi-packet loop but keyed by WellIdentifiers[0]; when
                // the preferred ticker is null no run ticker is set here.
                int[] intTicker = intTickerDataPacket[this.m_nPreferredChannel];
                if (intTicker != null)
                {
                    sLogString = String.Format("Scan Tickers [Packet={0}  Well={1}]: ", this.m_nPreferredChannel, m_oWellData.WellIdentifiers[0]);
                    m_oLogging.InfoDump(sLogString, intTicker, 0, intTicker.Length, DumpType.CSVWithIndex, 12);
                    m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction[iLabel].ID, m_oWellData.WellIdentifiers[0], new RunTicker((ulong)intTicker[0] * 1000));
                    m_oWellData.RunState.RunTickers.SetTicker(m_oWellData.ReadingAction.ID, m_oWellData.WellIdentifiers[0], new RunTicker((ulong)intTicker[0] * 1000));

                    //write preferred packet
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TICKER", intTicker);
                }
                else
                {
                    // do not override with invalid values
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TICKER", intTickerDataPacket);
                }
            }
        }
        

        /// <summary>
        /// Measurement counts and ticker are always required; reference counts may be missing only
        /// under the instrument rule below, otherwise the method throws.
        /// </summary>
        protected void CheckDictionaryAbsorbanceScanDataSignalTicker( out int[][] intMeasData, out int[][] intRefData, out int[][] intTickerData )
        {
            object oObj;

            // Check for SCAN SIGNAL
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.MEAS.COUNTS", out oObj ))
            {
                throw MeasurementException.InvalidScanData("Missing ABS.SCAN.SIGNAL.MEAS.COUNTS");
            }

            // Check for SCAN Reference
            object oObjRef = null;
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.REF.COUNTS", out oObjRef ))
            {
                // When reference counts are missing the instrument header becomes required;
                // without it the method throws even though measurement data is present.
                if (m_oDataArray.TryGetValue("ABS.SCAN.HEADER.INSTRUMENT", out object oObjV) )
                {
                    string sInstrument = oObjV as string;
                    string[] sParts = sInstrument.Split('/');
                    // The header must split on '/' into exactly two parts with "SU" first; e.g.
                    // "SU/ABC" passes, while "SU" or "XY/ABC" throws.
                    if (sParts.Length != 2 || sParts[0] != "SU")
                    {
                        throw MeasurementException.InvalidScanData("Missing ABS.SCAN.SIGNAL.REF.COUNTS");
                    }
                    // ok, this is a SUNRISE instrument without reference channel/ref counts
                }
                else
                {
                    throw MeasurementException.InvalidScanData("Missing ABS.SCAN.HEADER.INSTRUMENT");
                }
            }

            // Check for SCAN Ticker
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TICKER", out object oObjTicker ))
            {
                throw MeasurementException.InvalidScanData("Missing ABS.SCAN.SIGNAL.TICKER");
            }


            // The as casts give null instead of throwing when a stored value is not the expected
            // array type; a missing reference key also leaves intRefData null.
            intMeasData = oObj as int[][];
            intRefData = oObjRef as int[][];
            intTickerData = oObjTicker as int[][];
        }

        # endregion

        # region dCalc Dictionary Handling
        /// <summary>
        /// With several packets these keys hold double[] values, with one packet a single double
        /// each, so readers of these keys see a shape that depends on iPackets.
        /// </summary>
        public void HandleAbsorbanceScanDataCalc(out double[] dFCorrPacket, out double[] dODMaxPacket, out double[] dCorrTransmissionPacket, int iPackets)
        {
            CheckDictionaryAbsorbanceScanDataCalc(out dFCorrPacket, out dODMaxPacket, out dCorrTransmissionPacket);

            // Log all packets:
            if (iPackets > 1)
            {
                for (int i = 0; i < iPackets; i++)
                {
                    // Each of the three arrays is indexed by packet and needs at least iPackets
                    // elements.
                    double dFCorr = dFCorrPacket[i];
                    double dODMax = dODMaxPacket[i];
                    double dCorrTransmission = dCorrTransmissionPacket[i];
                    string sLogString = "Abs.Calculation [Packet={0}] : F[corr]={1} OD[max]={2} Transmission[corr]={3}";
                    sLogString = String.Format(sLogString, i, dFCorr, dODMax, dCorrTransmission);
                    m_oLogging.Info(sLogString);
                }

                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.FCORR", dFCorrPacket);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.ODMAX", dODMaxPacket);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.CORRTRANSMISSION", dCorrTransmissionPacket);
            }
            else
            {
                // With one packet the arrays may still hold several channels; only the preferred
                // channel's values are logged and stored.
                double dFCorr = dFCorrPacket[m_nPreferredChannel];
                double dODMax = dODMaxPacket[m_nPreferredChannel];
                double dCorrTransmission = dCorrTransmissionPacket[m_nPreferredChannel];
                string sLogString = "Abs.Calculation [Packet={0}] : F[corr]={1} OD[max]={2} Transmission[corr]={3}";
                sLogString = String.Format(sLogString, m_nPreferredChannel, dFCorr, dODMax, dCorrTransmission);
                m_oLogging.Info(sLogString);
                
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.FCORR", dFCorr);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.ODMAX", dODMax);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.CALC.CORRTRANSMISSION", dCorrTransmission);
            }
        }

        /// <summary>
        /// All three keys are required; each missing key throws MissingMeasurementResult naming
        /// that key.
        /// </summary>
        protected void CheckDictionaryAbsorbanceScanDataCalc(out double[] dFCorrPacket, out double[] dODMaxPacket, out double[] dCorrTransmissionPacket)
        {
            object oObj;
            // können Kinetiken sein.
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.CALC.FCORR", out oObj))    
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.FCORR");
            }
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.CALC.ODMAX", out object oObjODMax))
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.ODMAX");
            }
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION", out object oObjCorrTransmission))
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.CALC.CORRTRANSMISSION");
            }
            dFCorrPacket = oObj as double[];
            dODMaxPacket = oObjODMax as double[];
            dCorrTransmissionPacket = oObjCorrTransmission as double[];
        }
        #endregion

        #region Transmission Dictionary Handling -->
        /// <summary>
        /// Transmission values are a double[] per packet, while mean, std and OD are one double per
        /// packet; the single-packet path stores one row or scalars instead of the arrays.
        /// </summary>
        public void HandleAbsorbanceScanDataTransmission(out double[][] dTransmissionsPacket, out double[] dTransmissionMeanPacket, out double[] dTransmissionStdPacket, out double[] dODValuePacket, int iPackets)
        {
            CheckDictionaryAbsorbanceScanDataTransmission(out dTransmissionsPacket, out dTransmissionMeanPacket, out dTransmissionStdPacket, out dODValuePacket);

            // Log all packets:
            if (iPackets > 1)
            {
                for (int i = 0; i < iPackets; i++)
                {
                    // Transmission rows, mean and std are skipped when null; OD values are indexed
                    // without a null test.
                    if (dTransmissionsPacket != null)
                    {
                        double[] dTransmissions = dTransmissionsPacket[i];
                        string sLogString = String.Format("Transmission Values [Packet={0}] : ", i);
                        m_oLogging.InfoDump(sLogString, dTransmissions, 0, dTransmissions.Length, DumpType.CSVWithIndexDouble, 12);
                    }

                    // Different behaviour between Absorbance and Fluorescence
                    if (dTransmissionMeanPacket != null && dTransmissionStdPacket != null)
                    {
                        double dTransmissionMean = dTransmissionMeanPacket[i];
                        double dTransmissionStd = dTransmissionStdPacket[i];
                        string sLogString = "Transmission [Packet={0}] Mean = {1}  log(Mean) = {2}  Std = {3}";
                        // Log10 of the mean is only logged, never stored; e.g. a mean of 0.1 logs
                        // -1.
                        sLogString = String.Format(sLogString, i, dTransmissionMean, Math.Log10(dTransmissionMean), dTransmissionStd);
                        m_oLogging.Info(sLogString);
                    }

                    double dODValue = dODValuePacket[i];
                    string sODValue = string.Format("[Packet={0}] OD Value = {1}", i, dODValue);
                    m_oLogging.Info(sODValue);
                }

                // Keys whose arrays are null are not stored, so later readers may find only some
                // of these keys.
                if (dTransmissionsPacket != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.TRANSMISSION", dTransmissionsPacket);
                }

                // Different behaviour between Absorbance and Fluorescence
                if (dTransmissionMeanPacket != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.MEAN", dTransmissionMeanPacket);
                }

                if (dTransmissionStdPacket != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.STD", dTransmissionStdPacket);
                }

                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.OD", dODValuePacket);
            }
            else
            {
                //if one packet: overwrite with preferred packet:
                if (dTransmissionsPacket != null)
                {
                    // The stored value is the preferred row itself, a double[], not the jagged
                    // array.
                    double[] dTransmissions = dTransmissionsPacket[this.m_nPreferredChannel];
                    string sLogString = String.Format("Transmission Values [Packet={0}] : ", this.m_nPreferredChannel);
                    m_oLogging.InfoDump(sLogString, dTransmissions, 0, dTransmissions.Length, DumpType.CSVWithIndexDouble, 12);
                
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.TRANSMISSION", dTransmissions);
                }

                // Different behaviour between Absorbance and Fluorescence
                if (dTransmissionMeanPacket != null && dTransmissionStdPacket != null)
                {
                    double dTransmissionMean = dTransmissionMeanPacket[this.m_nPreferredChannel];
                    double dTransmissionStd = dTransmissionStdPacket[this.m_nPreferredChannel];
                    string sLogString = "Transmission [Packet={0}] Mean = {1}  log(Mean) = {2}  Std = {3}";
                    sLogString = String.Format(sLogString, this.m_nPreferredChannel, dTransmissionMean, Math.Log10(dTransmissionMean), dTransmissionStd);
                    m_oLogging.Info(sLogString);

                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.MEAN", dTransmissionMean);
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.TRANSMISSION.STD", dTransmissionStd);
                }

                double dODValue = dODValuePacket[this.m_nPreferredChannel];
                string sODValue = string.Format("[Packet={0}] OD Value = {1}", this.m_nPreferredChannel, dODValue);
                m_oLogging.Info(sODValue);

                // OD is stored as one double for the preferred channel.
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALUE.OD", dODValue);

            }
        }

        /// <summary>
        /// All four keys must exist even though the handler tolerates null values for three of
        /// them; only presence is checked, not content.
        /// </summary>
        protected void CheckDictionaryAbsorbanceScanDataTransmission(out double[][] dTransmissionsPacket, out double[] dTransmissionMeanPacket, out double[] dTransmissionStdPacket, out double[] dODValuePacket)
        {
            // können auch Kinetiken sein.
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES", out object oObj ))
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.TRANSMISSION.VALUES");
            }

            // können auch Kinetiken sein.
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN", out object oObjMean ))
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.TRANSMISSION.MEAN");
            }
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.TRANSMISSION.STD", out object oObjStd ))
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.TRANSMISSION.STD");
            }
            if (!m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.OD.VALUE", out object oObjODValue ))
            {
                throw MeasurementException.MissingMeasurementResult("ABS.SCAN.SIGNAL.OD.VALUE");
            }
            dTransmissionsPacket = oObj as double[][];
            dTransmissionMeanPacket = oObjMean as double[];
            dTransmissionStdPacket = oObjStd as double[];
            dODValuePacket = oObjODValue as double[];
        }
        #endregion // Transmission Dictionary }

        #region Validation Dictionary { -->
        /// <summary>
        /// Returns true when a selected well with a non-valid result has details that
        /// CancelBecauseValidationDetails accepts, and records that well's details in
        /// m_sValidationError as "Well &lt;id&gt;=&lt;d1&gt;|&lt;d2&gt;".
        /// </summary>
        public bool HandleAbsorbanceScanDataValidation(out string[] sFullScanValidationPacket, out string[][] sScanValidationDetailsPacket,  int iPackets)
        {
            CheckDictionaryAbsorbanceScanDataValidation(out sFullScanValidationPacket, out sScanValidationDetailsPacket );

            bool bCancelForValueTooHigh = false;

            // No validation data means nothing is logged or stored and no cancel is requested.
            if (sFullScanValidationPacket == null)
            {
                return bCancelForValueTooHigh;
            }

            // Log all packets:
            if (iPackets > 1)
            {
                m_oLogging.Info("Scan Validation Summary Result = " + sFullScanValidationPacket);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sFullScanValidationPacket);
                
                if (sScanValidationDetailsPacket != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", sScanValidationDetailsPacket);
                }

                
                // The summary for all wells is collected first and logged as one entry after the
                // loop.
                StringBuilder sbResults = new StringBuilder(1024);
                sbResults.AppendFormat("Scan Validation Summaries for {0} packets:", iPackets);
                // Starts true and is cleared once the first message is written, so later
                // cancelling wells do not overwrite m_sValidationError.
                bool bValidationError = true;

                for (int i = 0; i < iPackets; i++)
                {
                    sbResults.Append(Environment.NewLine);
                    sbResults.AppendFormat("   Summary for Well {0}: Result={1}", m_oWellData.WellIdentifiers[i], sFullScanValidationPacket[i]);
                    // A well counts as selected unless its identifier contains "_NOT_SELECTED"
                    // anywhere; unselected wells never trigger a cancel.
                    bool bIsSelected = m_oWellData.WellIdentifiers[i].LastIndexOf("_NOT_SELECTED") < 0;

                    // Any result that does not compare equal to "VALID" is treated as non-valid
                    // and its details are examined.
                    if (sFullScanValidationPacket[i].CompareTo("VALID") != 0)
                    {
                        if (bIsSelected && sScanValidationDetailsPacket != null)
                        {
                            // Details are only indexed when they are present, as in the outer
                            // block that stores them.
                            string[] sDetails = sScanValidationDetailsPacket[i];

                            // Any selected, non-valid packet that asks to cancel sets
                            // bCancelForValueTooHigh, and a later packet does not clear it.
                            if (CancelBecauseValidationDetails(sDetails))
                            {
                                bCancelForValueTooHigh = true;
                                if (bValidationError)
                                {
                                    string sAllDetails = "";
                                    foreach (string s in sDetails)
                                    {
                                        sAllDetails += s + "|";
                                    }

                                    // Details are joined with "|" and the trailing separator
                                    // removed; e.g. {"A","B"} builds "A|B|", then "Well C3=A|B".
                                    m_sValidationError = "Well " + m_oWellData.WellIdentifiers[i] + "=" + sAllDetails.Remove(sAllDetails.Length - 1);
                                    bValidationError = false;
                                }
                            }
                        }
                    }
                }               

                m_oLogging.Info(sbResults.ToString());
            }
            else
            {
                // Single-packet path stores one string and one string[] from the preferred channel
                // instead of the arrays.
                m_oLogging.Info("Scan Validation Summary Result = " + sFullScanValidationPacket[m_nPreferredChannel]);
                m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION", sFullScanValidationPacket[m_nPreferredChannel]);
                
                if (sScanValidationDetailsPacket != null)
                {
                    m_oWellData.DataDictionary.Add("SCAN.SIGNAL.VALIDATION.DETAILS", sScanValidationDetailsPacket[m_nPreferredChannel]);
                }


                StringBuilder sbResults = new StringBuilder(1024);
                sbResults.AppendFormat("Scan Validation Summaries for {0} packets:", iPackets);
                bool bValidationError = true;

                sbResults.Append(Environment.NewLine);
                // The well label comes from WellIdentifiers[0] while the result comes from the
                // preferred channel.
                sbResults.AppendFormat("   Summary for Well {0}: Result={1}", m_oWellData.WellIdentifiers[0], sFullScanValidationPacket[m_nPreferredChannel]);
                bool bIsSelected = m_oWellData.WellIdentifiers[0].LastIndexOf("_NOT_SELECTED") < 0;

                if (sFullScanValidationPacket[m_nPreferredChannel].CompareTo("VALID") != 0)
                {
                    if (bIsSelected && sScanValidationDetailsPacket != null)
                    {
                        string[] sDetails = sScanValidationDetailsPacket[this.m_nPreferredChannel];

                        // The result is assigned directly here, since only one packet can set or
                        // clear it.
                        bCancelForValueTooHigh = CancelBecauseValidationDetails(sDetails);
                        if (bCancelForValueTooHigh)
                        {
                            if (bValidationError)
                            {
                                string sAllDetails = "";
                                foreach (string s in sDetails)
                                {
                                    sAllDetails += s + "|";
                                }

                                m_sValidationError = "Well " + m_oWellData.WellIdentifiers[0] + "=" + sAllDetails.Remove(sAllDetails.Length - 1);
                                bValidationError = false;
                            }
                        }
                    }
                }
                
                m_oLogging.Info(sbResults.ToString());
            }

            // Also false when every packet is valid, unselected, or has no details.
            return bCancelForValueTooHigh;
        }

        /// <summary>
        /// Validation data is optional. Both outputs stay null when the validation key is missing,
        /// and details are only read when validation exists. In that case the handler above stores
        /// nothing and returns false.
        /// </summary>
        private void CheckDictionaryAbsorbanceScanDataValidation(out string[] sFullScanValid, out string[][] sFullScanValidation )
        {
            sFullScanValid = null;
            sFullScanValidation = null;

            // können auch Kinetiken sein.
            if (m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION", out object oObjValid))
            {
                sFullScanValid = oObjValid as string[];

                if (m_oDataArray.TryGetValue("ABS.SCAN.SIGNAL.VALIDATION.DETAILS", out object oObj))
                {
                    sFullScanValidation = oObj as string[][];
                }
            }
        }
        #endregion // Validation Dictionary }
    }
}
