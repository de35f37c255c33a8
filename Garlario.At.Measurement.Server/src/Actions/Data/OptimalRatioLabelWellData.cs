/*
 * Exposes one well's optimal-ratio scan results as typed read-only values, each looked up by a
 * fixed key in the inherited DataDictionary through the base class's typed getters. The grid
 * position is the only value that can be written, and it lives in AddInfoDictionary, apart from
 * the scan data.
 */
namespace Garlario.At.Measurement.Server.Actions.Data
{
    using System;

    /// <summary>
    /// Messdaten einer Optimal Ratio Measurements
    /// </summary>

    using Garlario.At.Measurement.Grid;

    public class OptimalRatioLabelWellData : MeasurementWellData
    {
        public OptimalRatioLabelWellData(Guid guid)
            : base(guid)
        { }

        public int ExWavelength
        {
            get { return this.GetInt32Value(this.DataDictionary, "SCAN.HEADER.EXFILTER"); }
        }

        public int EmWavelength
        {
            get { return this.GetInt32Value(this.DataDictionary, "SCAN.HEADER.EMFILTER"); }
        }

        public int Label
        {
            get { return this.GetInt32Value(this.DataDictionary, "SCAN.HEADER.LABEL"); }
        }

        /// <summary>
        /// Checks only whether the key is present, not its value; the MultipleRead properties below
        /// read keys nested under this one.
        /// </summary>
        public Boolean HasMultipleReadData
        {
            get { return this.DataDictionary.ContainsKey("SCAN.MULTIPLEREADS"); }
        }

        public string MultipleReadPoint
        {
            get { return this.GetStringValue(this.DataDictionary, "SCAN.MULTIPLEREADS.READPOINT"); }
        }

        public int MultipleReadOffsetX
        {
            get { return this.GetInt32Value(this.DataDictionary, "SCAN.MULTIPLEREADS.OFFSET.X"); }
        }

        public int MultipleReadOffsetY
        {
            get { return this.GetInt32Value(this.DataDictionary, "SCAN.MULTIPLEREADS.OFFSET.Y"); }
        }

        public int[] MeasCountsData
        {
            get { return this.GetInt32Array(this.DataDictionary, "SCAN.SIGNAL.MEAS.COUNTS"); }
        }

        /// <summary>
        /// The stored object is cast straight to GridPosition, so a value of any other type under
        /// this key makes the getter throw.
        /// </summary>
        public GridPosition GridPos
        {
            get { return (GridPosition)this.GetDictionaryObject(this.AddInfoDictionary, "SCAN.GRIDPOSITION"); }
            set { this.SetDictionaryObject(this.AddInfoDictionary, "SCAN.GRIDPOSITION", value); }
        }
    }
}
