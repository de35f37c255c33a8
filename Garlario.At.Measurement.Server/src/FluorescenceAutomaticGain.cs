/*
 * Computes a gain factor for fluorescence readings by scanning the selected wells twice, first at
 * the high gain and then at the low gain, and dividing the summed high-gain means by the summed
 * low-gain means. The class is its own measurement data handler: GetGainFactor points a shared
 * current-list field at the high or low list, and each scan-data callback appends one or two
 * per-scan means, or NaN, to whichever list is current. CalculateGainFactor pairs the two lists by
 * position, so both passes must deliver entries in the same order and count.
 */
using System;
using System.Collections.Generic;

using Garlario.At.Instrument.Common.Reader;
using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Measurement.Server.Actions;

namespace Garlario.At.Measurement.Server
{
    internal class FluorescenceAutomaticGain : IHandleMeasurementData
    {
        /// <summary>
        /// Per-scan means from the high gain pass; NaN marks a rejected or invalid reading.
        /// </summary>
        private List<double> m_oHighGainValues = new List<double>();
        private List<double> m_oLowGainValues = new List<double>();

        /// <summary>
        /// Target of HandleScanData; set to the high list before the first pass and to the low list
        /// after it.
        /// </summary>
        private List<double> m_oCurrentValueList;

        public double GetGainFactor(IRunState oState, FluorescenceRatioReadingAction readingAction, int iHighGain, int iLowGain, string sRange)
        {
            // Order matters: the high gain runs first and fills the high list, then the low gain
            // fills the low list.
            int[] iGains = new int[] { iHighGain, iLowGain };
            m_oCurrentValueList = m_oHighGainValues;
            // All three reader modules are checked before any hardware call, so a missing one
            // throws before anything moves or measures.
            if (oState.Reader.Gain == null)
            {
                throw new MeasurementException("No gain module available.");
            }
            if (oState.Reader.Measurement == null)
            {
                throw new MeasurementException("No measurement module available.");
            }
            if (oState.Reader.Movement == null)
            {
                throw new MeasurementException("No movement module available.");
            }

            foreach (int iGain in iGains)
            {
                // A fresh iterator per gain walks the same vertical path over sRange from the
                // upper start, giving both passes the same scan order for pairing.
                MultiSelectionGridIterator oIterator = new MultiSelectionGridIterator(oState.ActivePlateDefinition.RectangleBaseDimensions);
                GridPathItem oGridPath = oIterator.First(IterationStart.Upper, IterationDirection.Vertical, IterationStepping.Vertical, IterationOptimization.Range, sRange);
                int iLabels = readingAction.NumberOfLabels;

                // Every label of the reading action gets the same gain for this pass.
                for (int iL = 0; iL < iLabels; iL++)
                {
                    oState.Reader.Gain.SetMeasurementGain(iL, "VALUE", iGain);
                }

                // Registers this object as the data handler, so scan results come back through
                // HandleScanData.
                oState.Reader.Measurement.Prepare("NOREF", this);

                while (oGridPath != null)
                {
                    oState.Reader.Movement.MoveToAbsolute("MTP", "X", oGridPath.From.CoordinateX, "Y", oGridPath.From.CoordinateY);

                    // Each path item is scanned by a new action that is given this handler and the
                    // reading action's logging.
                    Actions.FluorescenceRatioReadingAction oRatioReading = new Actions.FluorescenceRatioReadingAction();
                    oRatioReading.ScanXSingleRatioReading(oState, oGridPath, this, readingAction.Logging);

                    oGridPath = oIterator.Next();
                }

                m_oCurrentValueList = m_oLowGainValues;
            }
            return CalculateGainFactor();
        }

        /// <summary>
        /// Sums only positions where both lists hold numbers. Example: high 200, NaN, 300 and low
        /// 100, 80, 150 give 500 / 250 = 2.0. The index runs over the high list, so the low list
        /// needs at least as many entries.
        /// </summary>
        private double CalculateGainFactor()
        {
            double dHigh = 0;
            double dLow = 0;

            for (int i = 0; i < m_oHighGainValues.Count; i++)
            {
                if (!Double.IsNaN(m_oHighGainValues[i]) && !Double.IsNaN(m_oLowGainValues[i]))
                {
                    dHigh += m_oHighGainValues[i];
                    dLow += m_oLowGainValues[i];
                }
            }

            // When no pair was counted, or the product of the sums is not positive, the factor
            // falls back to 1.
            if (dHigh * dLow > 0)
            {
                return dHigh / dLow;
            }

            return 1;
        }

        #region IHandleMeasurementData

        /// <summary>
        /// Only scan data is handled here; both prepare-data callbacks throw.
        /// </summary>
        public void HandlePrepareData(object data)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void CleanUpQueueAfterPrepareDataHandling()
        {
            throw new Exception("CleanUpQueueAfterPrepareDataHandling not supported in FluorescenceAutomaticGain.");
        }

        /// <summary>
        /// Every call appends at least one entry, so a scan keeps its position in the list even
        /// when its data is rejected.
        /// </summary>
        public void HandleScanData(object data)
        {
            if (IsValid((Dictionary<string, object>)data))
            {
                double dValue;
                // A single mean key gives one entry; otherwise X and Y means give two entries,
                // with a missing Y filled by NaN.
                if (GetValueAsDouble((Dictionary<string, object>)data, "FLUO.SCAN.SIGNAL.VALUE.MEAN", out dValue))
                {
                    // Means of 50 or less are stored as NaN so CalculateGainFactor skips them: 51
                    // is kept, 50 is not.
                    if (dValue > 50)
                    {
                        m_oCurrentValueList.Add(dValue);
                    }
                    else
                    {
                        m_oCurrentValueList.Add(Double.NaN);
                    }
                }
                else if (GetValueAsDouble((Dictionary<string, object>)data, "FLUO.SCAN.SIGNAL.VALUE_X.MEAN", out dValue))
                {
                    if (dValue > 50)
                    {
                        m_oCurrentValueList.Add(dValue);
                    }
                    else
                    {
                        m_oCurrentValueList.Add(Double.NaN);
                    }

                    if (GetValueAsDouble((Dictionary<string, object>)data, "FLUO.SCAN.SIGNAL.VALUE_Y.MEAN", out dValue))
                    {
                        if (dValue > 50)
                        {
                            m_oCurrentValueList.Add(dValue);
                        }
                        else
                        {
                            m_oCurrentValueList.Add(Double.NaN);
                        }
                    }
                    else
                    {
                        m_oCurrentValueList.Add(Double.NaN);
                    }
                }
                else
                {
                    m_oCurrentValueList.Add(Double.NaN);
                }
            }
            else
            {
                // An invalid scan adds NaN, plus a second NaN when both X and Y means are present;
                // the non-short-circuit & evaluates both lookups.
                m_oCurrentValueList.Add(Double.NaN);
                double dValue;
                if (GetValueAsDouble((Dictionary<string, object>)data, "FLUO.SCAN.SIGNAL.VALUE_X.MEAN", out dValue) &
                    GetValueAsDouble((Dictionary<string, object>)data, "FLUO.SCAN.SIGNAL.VALUE_Y.MEAN", out dValue))
                {
                    m_oCurrentValueList.Add(Double.NaN);
                }
            }
        }
        #endregion
        /// <summary>
        /// Counts as valid only when the validation key holds a value equal to "VALID"; a missing
        /// key counts as invalid.
        /// </summary>
        static private bool IsValid(Dictionary<string, object> oData)
        {
            object value;
            if (oData.TryGetValue("FLUO.SCAN.SIGNAL.VALIDATION", out value))
            {
                if (value.Equals("VALID"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a double, an int, or the first element of a double or int array; any other type
        /// or a missing key returns false with 0.
        /// </summary>
        private static bool GetValueAsDouble(Dictionary<string, object> oData, string sKey, out double dValue)
        {
            object value;
            if (oData.TryGetValue(sKey, out value))
            {
                if (value is double)
                {
                    dValue = (double)value;
                }
                else if (value is int)
                {
                    dValue = (int)value;
                }
                else if (value is double[])
                {
                    dValue = ((double[])value)[0];
                }
                else if (value is int[])
                {
                    dValue = ((int[])value)[0];
                }
                else
                {
                    dValue = 0;
                    return false;
                }
            }
            else
            {
                dValue = 0;
                return false;
            }
            return true;
        }
    }
}
