using System;
using Garlario.At.Measurement.Grid;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Interface for items that are used for kinetic measurements.
	/// </summary>
	[CLSCompliant(false)]
	public interface IWellKineticable
	{
		/// <summary>
		/// Prepares well kinetic.
		/// </summary>
		/// <param name="state">The current run state.</param>
		/// <param name="actionList">Action list.</param>
		void PrepareWellKinetic(IRunState state, IActionList actionList);

		/// <summary>
		/// Prepares well kinetic cycle.
		/// </summary>
		/// <param name="iCycle">The cycle number.</param>
		/// <param name="item">The grid path item.</param>
		/// <param name="state">The current run state.</param>
		/// <param name="actionList">Action list.</param>
		void PrepareWellKineticCycle(int iCycle, GridPathItem item, IRunState state, IActionList actionList);

		/// <summary>
		/// Runs well kinetic cycle.
		/// </summary>
		/// <param name="iCycle">The cycle number.</param>
		/// <param name="item">The grid path item.</param>
		/// <param name="state">The current run state.</param>
		/// <param name="actionList">Action list.</param>
		void RunWellKineticCycle(int iCycle, GridPathItem item, IRunState state, IActionList actionList);

		/// <summary>
		/// Terminates well kinetic cycle.
		/// </summary>
		/// <param name="iCycle">The cycle number.</param>
		/// <param name="item">The grid path item.</param>
		/// <param name="state">The current run state.</param>
		/// <param name="actionList">Action list.</param>
		void TerminateWellKineticCycle(int iCycle, GridPathItem item, IRunState state, IActionList actionList);

		/// <summary>
		/// Terminates well kinetic.
		/// </summary>
		/// <param name="state">The current run state.</param>
		/// <param name="actionList">Action list.</param>
		void TerminateWellKinetic(IRunState state, IActionList actionList);
	}
}
