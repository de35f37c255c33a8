using System;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// An interface for a dual ratio reading.
	/// </summary>
	[CLSCompliant(false)]
	public interface IRatioReadingAction : IAction
	{
    /// <summary>
    /// Gets a ratio reading label at a given index.
    /// </summary>
    /// <param name="index">An index inside the interval (inclusive) [0, ReadingActions.GetReadingLabelCount() - 1].</param>
    /// <returns>A ratio reading label.</returns>
    IRatioReadingLabel this[int index]
    {
      // Valid indices run from 0 to the reading label count minus 1, both inclusive; for 2 labels
      // that is 0 and 1.
      get;
    }
	}
}
