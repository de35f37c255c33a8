using System;

namespace Garlario.At.Common
{
	/// <summary>
	/// Provides access to number values that have a valid range. 
	/// E.g. LC module, FCA cam.
	/// </summary>
	public class NumValue
	{
		#region data
		int m_Value;
		/// <summary>
		/// The range is created here so every constructor can fill it through Range before use.
		/// </summary>
		NumRange m_Range = new NumRange();
		#endregion

		#region construction
		/// <summary>
		/// creates a number that has a given range  
		/// </summary>
		/// <param name="iValue">initial value</param>
		/// <param name="sRange">range defining string</param>
		public NumValue(int iValue, string sRange)
		{
			// The initial value is stored without a range check, so it may lie outside the range.
			m_Value = iValue;
			Range.Parse(sRange);
		}

		/// <summary>
		/// creates a number that has a given range  
		/// </summary>
		/// <param name="iValue">initial value</param>
		/// <param name="iRangeFrom">start of range</param>
		/// <param name="iRangeTo">end of range</param>
		/// <param name="iRangeStep">step value</param>
		public NumValue(int iValue, int iRangeFrom, int iRangeTo, int iRangeStep)
		{
			m_Value = iValue;
			Range.Init(iRangeFrom, iRangeTo, iRangeStep);
		}

		/// <summary>
		/// creates a number that has a given range  
		/// </summary>
		/// <param name="iValue">initial value</param>
		/// <param name="intArray">array of values</param>
		public NumValue(int iValue, int[] intArray)
		{
			m_Value = iValue;
			// Array values are taken as given; no sorting is asked for.
			Range.Init(intArray, RangeSortMode.Unsorted);
		}
		#endregion

		#region public
		/// <summary>
		/// value of the number
		/// </summary>
		public int Value
		{
			get
			{
				return m_Value;
			}
			set
			{
				// Only assignments through this setter are checked against the range; constructors
				// and Init skip this check.
				if (!m_Range.Exists(value))
				{
					throw new ArgumentOutOfRangeException("Value");
				}

				m_Value = value;
			}
		}

		/// <summary>
		/// get the Range object, used to extend the range
		/// </summary>
		public NumRange Range
		{
			// The same range object is returned, so callers can change the valid range after the
			// value was set.
			get
			{
				return m_Range;
			}
		}
		#endregion

		#region inits
		/// <summary>
		/// Initialize/ an existing number that has a given range. 
		/// </summary>
		/// <param name="iValue">initial value</param>
		/// <param name="sRange">range defining string</param>
		public void Init(int iValue, string sRange)
		{
			// Parse is applied to the existing range object, so anyone holding Range sees the new
			// limits.
			m_Value = iValue;
			Range.Parse(sRange);
		}

		#endregion
	}
}
