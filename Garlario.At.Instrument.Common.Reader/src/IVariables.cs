namespace Garlario.At.Instrument.Common.Reader {

	/// <summary>
	/// All instrument variables of a reader: main, luminescence, monochromators, filter and
	/// fluorescence module.
	/// </summary>
	public interface IVariables : IVariablesMain, IVariablesLumi, IVariablesMonoEm, IVariablesMonoEx, IVariablesFilter, IVariablesFI {
	}
}
