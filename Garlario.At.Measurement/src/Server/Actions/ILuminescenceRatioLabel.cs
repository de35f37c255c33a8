using System;
using Garlario.At.DocumentManagement.Reader;

namespace Garlario.At.Measurement.Server.Actions
{
	/// <summary>
	/// Interface for a luminescence ratio label.
	/// </summary>
	[CLSCompliant(false)]
	public interface ILuminescenceRatioLabel : IRatioReadingLabel
	{
  	/// <summary>
		/// Gets/sets the Em Filter.
		/// </summary>
	  ReadingFilter EmFilter
  	{
  		// The emission filter has its own validity flag, so a caller can set a filter here and
  		// check IsEmFilterValid before sending parameters.
  		get;
  		set;
  	}

		/// <summary>
		/// Gets/sets the timing.
		/// </summary>
		ReadingTime Timing
		{
			// Timing is validated separately through IsTimingValid.
			get;
			set;
		}

		/// <summary>
		/// Is Em Filter valid?
		/// </summary>
		bool IsEmFilterValid
		{
			get;
		}

		/// <summary>
		/// Is timing valid?
		/// </summary>
		bool IsTimingValid
		{
			get;
		}
	}
}
