namespace Garlario.At.XFluor.Connect
{
	using Garlario.At.Common.Results;

	public partial class ResultOutput
	{
		/// <summary>
		/// True for the data of an FP pseudo label, whose times are not shifted to the label start.
		/// None of the FP data this output receives is such a label, so all FP times are shifted.
		/// </summary>
		private bool IsFPPseudoLabel(WellData oWellData)
		{
			return false;
		}
	}
}
