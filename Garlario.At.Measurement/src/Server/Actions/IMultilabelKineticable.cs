using System;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Interface for a multi label kinetic item.
	/// </summary>
	[CLSCompliant(false)]
	public interface IMultilabelKineticable
	{
		/// <summary>
		/// Prepares multi label kinetic.
		/// </summary>
		/// <param name="oState">The current run state.</param>
		void PrepareMultilabelKinetic(IRunState oState);

		/// <summary>
		/// Prepares multi label kinetic cycle.
		/// </summary>
		/// <param name="iCycle">The cycle number.</param>
		/// <param name="oState">The current run state.</param>
		void PrepareMultilabelKineticCycle(int iCycle, IRunState oState);

		/// <summary>
		/// Runs multi label kinetic cycle.
		/// </summary>
		/// <param name="iCycle">The cycle number.</param>
		/// <param name="state">The current run state.</param>
		void RunMultilabelKineticCycle(int iCycle, IRunState state);

		/// <summary>
		/// Terminates multi label kinetic cycle.
		/// </summary>
		/// <param name="iCycle">The cycle number.</param>
		/// <param name="oState">The current run state.</param>
		void TerminateMultilabelKineticCycle(int iCycle, IRunState oState);

		/// <summary>
		/// Terminates multi label kinetic.
		/// </summary>
		/// <param name="oState">The current run state.</param>
		void TerminateMultilabelKinetic(IRunState oState);
	}
}
