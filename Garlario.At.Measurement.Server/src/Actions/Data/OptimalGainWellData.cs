/*
 * Exposes one well's scan results as typed values by reading fixed keys from the inherited data
 * dictionary. The grid position alone lives in the additional-info dictionary and can also be
 * written.
 */
namespace Garlario.At.Measurement.Server.Actions.Data
{
    #region using

    using Garlario.At.Measurement.Grid;

    #endregion

    public class OptimalGainWellData : MeasurementWellData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OptimalGainWellData(System.Guid guid) : base(guid)
        {

        }

        public int ExWavelength
        {
            get { return GetInt32Value(DataDictionary, "SCAN.HEADER.EXFILTER"); }
        }
        public int EmWavelength
        {
            get { return GetInt32Value(DataDictionary, "SCAN.HEADER.EMFILTER"); }
        }
        public int Label
        {
            get { return GetInt32Value(DataDictionary, "SCAN.HEADER.LABEL"); }
        }
        /// <summary>
        /// Only checks that the key is present; the value stored under it isn't inspected.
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

        /// <summary>
        /// Measured counts array stored under the signal key, read through the base class helper.
        /// </summary>
        public int[] MeasCountsData
        {
            get { return GetInt32Array(DataDictionary, "SCAN.SIGNAL.MEAS.COUNTS"); }
        }

        public GridPosition GridPos
        {
            // The stored object is cast directly, so a value of another type under this key fails
            // the cast.
            get { return (GridPosition)GetDictionaryObject(AddInfoDictionary, "SCAN.GRIDPOSITION"); }
            set { SetDictionaryObject(AddInfoDictionary, "SCAN.GRIDPOSITION", value); }
        }
    }
}
