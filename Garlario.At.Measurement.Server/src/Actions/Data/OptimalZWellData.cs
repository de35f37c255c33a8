/*
 * Wraps one well's scan record as typed properties, each reading a fixed dotted key from the base
 * class's data dictionary through the base helpers GetInt32Value, GetStringValue and
 * GetInt32Array. Only the grid position can be written, and it is kept in the separate
 * additional-info dictionary instead of the data dictionary.
 */
using System;
using Garlario.At.Measurement.Server;
using Garlario.At.Measurement.Grid;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    public class OptimalZWellData : MeasurementWellData
    {
        public OptimalZWellData(Guid guid)
            : base(guid)
        {
        }

        public int ExWavelength
        {
            get
            {
                return GetInt32Value(this.DataDictionary, "SCAN.HEADER.EXFILTER");
            }
        }

        public int EmWavelength
        {
            get
            {
                return GetInt32Value(this.DataDictionary, "SCAN.HEADER.EMFILTER");
            }
        }

        public int Label
        {
            get
            {
                return GetInt32Value(this.DataDictionary, "SCAN.HEADER.LABEL");
            }
        }

        public bool HasMultipleReadData
        {
            get
            {
                // Tests only whether the parent key exists; it does not look up the sub-keys that
                // the read point and offset properties below read.
                return this.DataDictionary.ContainsKey("SCAN.MULTIPLEREADS");
            }
        }

        public string MultipleReadPoint
        {
            get
            {
                return GetStringValue(this.DataDictionary, "SCAN.MULTIPLEREADS.READPOINT");
            }
        }

        public int MultipleReadOffsetX
        {
            get
            {
                return GetInt32Value(this.DataDictionary, "SCAN.MULTIPLEREADS.OFFSET.X");
            }
        }

        public int MultipleReadOffsetY
        {
            get
            {
                return GetInt32Value(this.DataDictionary, "SCAN.MULTIPLEREADS.OFFSET.Y");
            }
        }

        public int[] MeasCountsData
        {
            get
            {
                return GetInt32Array(this.DataDictionary, "SCAN.SIGNAL.MEAS.COUNTS");
            }
        }

        public GridPosition GridPos
        {
            get
            {
                // The value is stored untyped, so this cast throws if an object of another type
                // was set under this key.
                return ((GridPosition)(this.GetDictionaryObject(this.AddInfoDictionary, "SCAN.GRIDPOSITION")));
            }
            set
            {
                this.SetDictionaryObject(this.AddInfoDictionary, "SCAN.GRIDPOSITION", value);
            }
        }

    }
}
