/*
 * Declares the contract for a manual plate cycle action, which is a cycle, an action and
 * sub-actionable, and can parse itself from a manual cycle script.
 */
using Garlario.At.Measurement.Server;

namespace Garlario.At.Measurement.Server.Actions {
	public interface IManualPlateCycleAction : ICycleAction, IAction, ISubActionable {
		/// <summary>
		/// Takes the parsing parent and the runtime parent as separate arguments, and returns
		/// validation messages instead of a status flag.
		/// </summary>
		Garlario.At.Measurement.Server.ValidationMessages Parse(Garlario.At.Measurement.Server.IParseState oParseState, IAction oParsingParent, IAction oParent, Garlario.At.Measurement.Server.IFactory classFactory, Garlario.At.DocumentManagement.Reader.MeasurementManualCycle oScriptBase);
	}
}
