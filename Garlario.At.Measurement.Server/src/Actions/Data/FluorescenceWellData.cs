using System;
using Garlario.At.Measurement.Common;


namespace Garlario.At.Measurement.Server.Actions.Data
{
	/// <summary>
	/// Data object to store result of fluorescent measurement
	/// </summary>
	public class FluorescenceWellData : MeasurementWellData
	{
		#region ctor
		/// <summary>
		/// Constructor
		/// </summary>
		public FluorescenceWellData(Guid guid) : base(guid)
		{
		}
		#endregion
	}
}
