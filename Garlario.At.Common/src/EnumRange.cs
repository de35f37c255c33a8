/*
 * Pairs enum values with an EnumRange<T> of permitted values. EnumValue<T> holds one value and
 * EnumRangeValue<T> holds a sub-range, and both check assignments against the permitted range's
 * Exists before storing. Ranges are filled from strings by EnumRange<T>.Parse.
 */
#region using

using System;

#endregion

namespace Garlario.At.Common
{
	public class EnumValue<T> {
		T m_Value;
		EnumRange<T> m_Range = new EnumRange<T>();

		/// <summary>
		/// The initial value is stored without checking it against the parsed range, as in Init.
		/// Only the Value setter enforces the range.
		/// </summary>
		public EnumValue(T iValue, String sRange) {
			m_Value = iValue;
			Range.Parse(sRange);
		}

		public T Value {
			get { return m_Value; }
			set {
				if (m_Range.Exists(value) == false) {
					throw new ArgumentOutOfRangeException("Value");
				}
				m_Value = value;
			}
		}

		public EnumRange<T> Range {
			get { return m_Range; }
		}

		public void Init(T iValue, String sRange) {
			m_Value = iValue;
			Range.Parse(sRange);
		}

		/// <summary>
		/// Enum.Parse throws if T is not an enum type or if the text names no member.
		/// </summary>
		public T ToEnum(String value) {
			return (T)Enum.Parse(typeof(T), value);
		}

		public static T ConvertToEnum(String value) {
			return (T)Enum.Parse(typeof(T), value);
		}
	}


	public class EnumRangeValue<T> {
		EnumRange<T> m_Value = new EnumRange<T>();
		EnumRange<T> m_Range = new EnumRange<T>();

		public EnumRangeValue(String value, String range) {
			Value.Parse(value);
			Range.Parse(range);
		}

		public EnumRangeValue(T value, String range) {
			// The range is parsed first because the Exists check below needs it populated.
			Range.Parse(range);
			if (Range.Exists(value) == false) {
				throw new ArgumentOutOfRangeException("Value");
			}
			Value.Init(value, value);
		}

		public T FixedValue {
			set {
				if (m_Range.Exists(value) == false) {
					throw new ArgumentOutOfRangeException("Value");
				}
				m_Value.Init(value, value);
			}
		}

		public EnumRange<T> Value {
			get { return m_Value; }
			set {
				// Only the new range's end points are checked against the permitted range.
				if (!(m_Range.Exists(value.Min) && m_Range.Exists(value.Max))) {
					throw new ArgumentOutOfRangeException("Value");
				}
					m_Value = value;
			}
		}

		public EnumRange<T> Range {
			get { return m_Range; }
		}
	}
}
