/*
 * Gives typed read access to the raw results collected for a G-factor calibration well. Each
 * property looks up one fixed key in the inherited DataDictionary through the base class helpers.
 * Nothing is computed or cached here, so each value is whatever was last stored under its key.
 */
using System;


namespace Garlario.At.Measurement.Server.Actions.Data
{
    /// <summary>
    /// class <c>GFactorCalibrationWellData</c> is used to collect and deliver the raw measureband results
    /// for the DLL class when processing <c>MeasurementGFactorCalibration</c> scripts
    /// </summary>
    public class GFactorCalibrationWellData:MeasurementWellData
    {
        public GFactorCalibrationWellData(System.Guid guid):base(guid)
        {
            
        }
        /// <summary>
        /// Reads the integer stored under the EXFILTER header key.
        /// </summary>
        public int ExWavelength
        {
            get
            {
                return GetInt32Value(DataDictionary, "SCAN.HEADER.EXFILTER");
            }

        }

        public int EmWavelength
        {
            get
            {
                return GetInt32Value(DataDictionary, "SCAN.HEADER.EMFILTER");
            }
        }

        /// <summary>
        /// Tests only whether the multiple-read key is present. The read point and the X/Y offsets
        /// below are read from their own separate keys.
        /// </summary>
        public bool HasMultipleReadData
        {
            get { return DataDictionary.ContainsKey("SCAN.MULTIPLEREADS"); }
        }

        public string MultipleReadPoint
        {
            get { return GetStringValue(DataDictionary, "SCAN.MULTIPLEREADS.READPOINT"); }
        }

        public int MultipleReadOffsetX
        {
            get { return GetInt32Value(DataDictionary, "SCAN.MULTIPLEREADS.OFFSET.X"); }
        }

        public int MultipleReadOffsetY
        {
            get { return GetInt32Value(DataDictionary, "SCAN.MULTIPLEREADS.OFFSET.Y"); }
        }


    
        public int[] MeasCountsData
        {
            get { return GetInt32Array(DataDictionary, "SCAN.SIGNAL.MEAS.COUNTS"); }
        }
        public int[] MeasValueData
        {
            get { return GetInt32Array(DataDictionary, "SCAN.SIGNAL.VALUE"); }
        }

        /// <summary>
        /// MeasValueDataMean
        /// </summary>
        public double MeasValueDataMean
        {
            // Returns the mean already stored under its own key; it is not computed from
            // MeasValueData.
            get { return GetDoubleValue(DataDictionary, "SCAN.SIGNAL.VALUE.MEAN");}
        }

    }
}
