/*
 * Describes a set of integers in one of two modes. In Unregular mode it is an explicit list held
 * by the Range<int> base; in Regular mode it runs from Min to Max in fixed steps. Count, ToArray,
 * Exists, ToString and CompareTo switch on that mode. Parse reads "from~to[:step]" into a regular
 * range or "a|b|c" into a list, and ToString writes a regular range back in the from~to:step form
 * that Parse accepts.
 */
#region using

using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

#endregion



namespace Garlario.At.Common
{
	public class NumRange : Range<int>, IEnumerable<int>
	{
		public NumRange()
		{
		}

		public NumRange(int[] arrInit, RangeSortMode sortMode)
			: base(arrInit, sortMode)
		{
		}

		public NumRange(int sMin, int sMax)
			: base(sMin, sMax)
		{
		}

		public NumRange(int iMin, int iMax, int iStep)
		{
			Init(iMin, iMax, iStep);
		}
		public NumRange(String sRange)
		{
			Parse(sRange);
		}

		/// <summary>
		/// New instances start Unregular, so constructors that do not call the three-argument Init
		/// behave as plain lists.
		/// </summary>
		int m_iStep = 0;
		NumRangeType m_eRangeType = NumRangeType.Unregular;

		/// <summary>
		/// All checks run before any field changes, so a rejected call leaves the range as it was.
		/// For example, (0, 10, 20) fails because 0 + 20 &gt; 10.
		/// </summary>
		public void Init(int iMin, int iMax, int iStep)
		{
			if (iMin > iMax) {
				throw new ArgumentException("Min value has to be smaller than max value.", "Min/Max");
			}
			if (iStep < 0) {
				throw new ArgumentException("Value for step in regular ranges has to be greater or equal null.", "Step");
			}
			if (iMin + iStep > iMax) {
				throw new ArgumentException("Min value plus step is out of max value.", "Min+Step");
			}
			// Step 0 means one step spanning the whole range. (0, 10, 0) stores step 10, giving
			// the values 0 and 10, while (5, 5, 0) stores 0.
			if (iStep == 0) {
				m_iStep = iMax - iMin;
			} else {
				m_iStep = iStep;
			}
			Init(iMin, iMax);
			m_eRangeType = NumRangeType.Regular;
		}

		public int Step
		{
			get {
				if (m_eRangeType == NumRangeType.Unregular) {
					return 0;
				}
				return m_iStep;
			}
		}

		/// <summary>
		/// with regular steps 
		/// </summary>
		public override int Count
		{
			get {
				if (m_eRangeType == NumRangeType.Unregular) {
					return base.Count;
				} else if ((m_eRangeType == NumRangeType.Regular)) {
					// Integer division drops a partial last step. Min 0, Max 10, Step 3 gives 10 /
					// 3 + 1 = 4 values (0, 3, 6, 9), so Max itself is excluded. Step 0 occurs only
					// when Min equals Max.
					if (this.Step > 0) {
						return ((Max - Min) / Step) + 1;
					}
					return 1;
				} else {
					Debug.Assert(false, "Unhandled NumRangeType in Count.");
					return 0;
				}
			}
		}

		public override int[] ToArray()
		{
			if (m_eRangeType == NumRangeType.Unregular) {
				return base.ToArray();
			} else if (m_eRangeType == NumRangeType.Regular) {
				int[] arr = new int[this.Count];
				// Each element is Min plus a whole number of steps, matching the values Exists
				// accepts.
				for (int i = 0; i < Count; i++) {
					arr[i] = Min + i * this.Step;
				}
				return arr;
			} else {
				Debug.Assert(false, "Unhandled NumRangeType in NumRange.");
				return null;
			}
		}

		public override bool Exists(int iValue)
		{
			if (m_eRangeType == NumRangeType.Unregular) {
				return base.Exists(iValue);
			} else if (m_eRangeType == NumRangeType.Regular) {
				if (iValue < Min || iValue > Max) {
					return false;
				}
				// A zero step occurs only for a single-value range, where any in-bounds value
				// equals Min. Using 1 avoids a division by zero.
				int iStep = Step != 0 ? Step : 1;
				if ((iValue - Min) % iStep == 0) {
					return true;
				}
			} else {
				Debug.Assert(false, "Unhandled NumRangeType in NumRange.");
			}
			return false;
		}

		public virtual bool Parse(string sRange)
		{
			// The pattern accepts either a range from~to with an optional :step, or a single value
			// optionally followed by |. Numbers allow up to 11 digits, so Convert.ToInt32 throws
			// OverflowException for values outside Int32.
			Regex r = new Regex("(?<range>(?<from>\\-?\\d{1,11})~(?<to>\\-?\\d{1,11})(:(?<step>\\d{1,11}))?)|" +
													"((?<fixed>(?<value>\\-?\\d{1,11}))?)(\\|)?",
													RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);
			Match match = r.Match(sRange);
			if (!match.Success) {
				return false;
			} else if (match.Groups["range"].Success) {
				Int32 iFrom = 0;
				Int32 iTo = 0;
				// An omitted step defaults to 1, so "0~10" gives 11 values.
				Int32 iStep = 1;
				if (match.Groups["from"].Length > 0) {
					iFrom = Convert.ToInt32(match.Groups["from"].ToString(), NumberFormatInfo.InvariantInfo);
				}

				if (match.Groups["to"].Length > 0) {
					iTo = Convert.ToInt32(match.Groups["to"].ToString(), NumberFormatInfo.InvariantInfo);
				} else {
					iTo = iFrom;
				}

				if (match.Groups["step"].Length > 0) {
					iStep = Convert.ToInt32(match.Groups["step"].ToString(), NumberFormatInfo.InvariantInfo);
				} else if (iFrom == iTo) {
					iStep = 0;
				}

				Init(iFrom, iTo, iStep);
			} else if (match.Groups["fixed"].Success) {
				List<int> lstFixedValues = new List<Int32>();
				// Walks the remaining matches. The zero-length matches between and after values
				// carry no value and are skipped.
				while (match.Success) {
					if (match.Groups["value"].Length > 0) {
						string sValue = match.Groups["value"].ToString();
						lstFixedValues.Add(Convert.ToInt32(sValue, NumberFormatInfo.InvariantInfo));
					}
					match = match.NextMatch();
				}
				Int32[] arrFixedValues = new Int32[lstFixedValues.Count];
				lstFixedValues.CopyTo(arrFixedValues);
				// Parsing a fixed list sets the range type to Unregular; only Init with a step sets
				// it to Regular.
				Init(arrFixedValues, RangeSortMode.Unsorted);
				m_eRangeType = NumRangeType.Unregular;
			}

			// An empty string yields an empty match with neither group set, so the range stays
			// unchanged and true is still returned.
			return true;
		}

		/// <summary>
		/// For example, a regular range from 0 to 10 with step 5 gives "0~10:5".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (m_eRangeType == NumRangeType.Unregular) {
				return base.ToString();
			} else if (m_eRangeType == NumRangeType.Regular) {
				sb.Append(this.Min);
				sb.Append('~');
				sb.Append(this.Max);
				sb.Append(':');
				sb.Append(this.Step);
			} else {
				Debug.Assert(false, "Unhandled NumRangeType in NumRange.");
			}

			return sb.ToString();
		}

		public override int CompareTo(object obj)
		{
			if (obj is NumRange) {
				NumRange oth = (NumRange)obj;
				// Ranges of different modes return -1 in either order, and a non-NumRange returns
				// -2.
				if (oth.m_eRangeType != this.m_eRangeType) {
					return -1;
				} else {
					if (this.m_eRangeType != NumRangeType.Regular) {
						return base.CompareTo(obj);
					} else {
						int baseRes = base.CompareTo(obj);
						if (oth.Step != this.Step) {
							// For regular ranges, a differing step decides before the base result,
							// and the larger step sorts first. Step 5 against step 2 gives a
							// negative result.
							return Nullable.Compare<int>(oth.Step, this.Step);
						}
						return baseRes;
					}
				}
			}
			return -2;
		}
	}
}
