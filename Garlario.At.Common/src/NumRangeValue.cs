using System;

namespace Garlario.At.Common
{
	/// <summary>
	/// Provides access to number values that have a valid range. 
	/// E.g. LC module, FCA cam. Limits value settings to the ranges 
	/// from <see cref="Garlario.At.Common.NumRangeValue.Value">Value</see>.<see cref="Garlario.At.Common.NumRange.Min">Min</see> to
	/// <see cref="Garlario.At.Common.NumRangeValue.Value">Value</see>.<see cref="Garlario.At.Common.NumRange.Max">Max</see>.
	/// </summary>
	public class NumRangeValue
	{
		#region data
		/// <summary>
		/// The value is itself a range, so it can hold a single number or a span of numbers.
		/// </summary>
		NumRange m_Value = new NumRange();
		NumRange m_Range = new NumRange();
		#endregion

		#region contruction
		/// <summary>
		/// Creates a number that has a certain range/list of limit values
		/// </summary>
		/// <param name="value">the initial value</param>
		/// <param name="range">range defining string</param>
		public NumRangeValue(string value, string range)
		{
			// This constructor does no range check, so the value may lie outside the range.
			Value.Parse(value);
			Range.Parse(range);
		}

		/// <summary>
		/// Creates a number that has a certain range/list of limit values
		/// </summary>
		/// <param name="value">the initial value</param>
		/// <param name="range">range defining string</param>
		public NumRangeValue(int value, string range)
		{
			// The range must be parsed first, because the value is checked against it.
			Range.Parse(range);

			if (!Range.Exists(value))
			{
				throw new ArgumentOutOfRangeException("Value");
			}

			// Step 0 with equal bounds makes the value a single number.
			Value.Init(value, value, 0);
		}
		#endregion

		#region public 
		/// <summary>
		/// Sets a fixed value to the Value property
		/// </summary>
		/// <param name="value"></param>
		public int FixedValue
		{
			set
			{
				if (!m_Range.Exists(value))
				{
					// NumRangeValue.FixedValue
					throw new ArgumentOutOfRangeException("Value");
				}

				// Min and max are set to the same number, making a one-value range.
				m_Value.Init(value, value);
			}
		}

		/// <summary>
		/// Currently selected value. The number could be out of the valid range. So each time the value is 
		/// driven it will internal check the range.
		/// </summary>
		public NumRange Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				// Both ends must be inside the valid range and the step must match the current
				// value's step; a null value throws NullReferenceException.
				if (!m_Range.Exists(value.Min) || !m_Range.Exists(value.Max) || value.Step != Value.Step)
				{
					// NumRangeValue.Value
					throw new System.ArgumentOutOfRangeException("Value");
				}

				// The given object is stored itself, so later changes to it by the caller bypass
				// this check.
				m_Value = value;
			}
		}

		/// <summary>
		/// valid range/list to limit the value setting to.
		/// </summary>
		public NumRange Range
		{
			get
			{
				return m_Range;
			}
		}
		#endregion
	}
}
