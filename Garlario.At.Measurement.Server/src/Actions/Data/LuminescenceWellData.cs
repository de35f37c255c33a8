/*
 * A luminescence well-data type that adds only a constructor to MeasurementWellData.
 */
using System;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    public class LuminescenceWellData : MeasurementWellData
    {
        public LuminescenceWellData(System.Guid guid):base(guid)
        {
            
        }
    }

}
