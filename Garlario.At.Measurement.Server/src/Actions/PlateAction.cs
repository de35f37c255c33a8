/*
 * Adds no members to SampleCaseAction, so a plate action behaves as its base.
 */
using Garlario.At.Measurement.Common;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Plate action
	/// </summary>
	public class PlateAction : SampleCaseAction
	{
		public PlateAction()
		{
		}


	}
}
