using System;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Interface for objects containing sub actions.
	/// </summary>
	[CLSCompliant(false)]
	public interface ISubActionable
	{
		/// <summary>
		/// A list of sub actions.
		/// </summary>
		IActionList Actions
		{
			// Sub actions are reached only through this list; the interface offers no setter.
			get;
		}
	}
}
