using Garlario.At.Measurement.Common;
using Garlario.At.Measurement.Grid;
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Common.Results;
using Garlario.At.Instrument;
using Garlario.At.Instrument.Common.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Derived from <see cref="SampleCaseAction"/>
	/// </summary>
	public class CuvetteAction : SampleCaseAction
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CuvetteAction() {}
	}
}
