// system
using System;

// garlario
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;

namespace Garlario.At.Measurement.Server.Actions.Data
{
    /// <summary>
    /// Absorbance WellData
    /// </summary>
    public class AbsorbanceWellData : MeasurementWellData
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="guid">guid</param>
        public AbsorbanceWellData(Guid guid) : base(guid) { }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other">AbsorbanceWellData</param>
        public AbsorbanceWellData(AbsorbanceWellData other) : base(other) { }
    }
}
