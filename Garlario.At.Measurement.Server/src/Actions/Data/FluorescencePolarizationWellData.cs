/*
 * Fluorescence polarization well data; adds no members and passes its Guid to the base.
 */
using System;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    public class FluorescencePolarizationWellData : MeasurementWellData
    {
        public FluorescencePolarizationWellData(Guid guid) : base(guid)
        {
        }
    }
}
