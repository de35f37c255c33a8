using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Garlario.At.Common
{
	/// <summary>
	/// A range of values: either a list of single values (kept in the order given, duplicates
	/// included, unless sorted) or the interval given by Init(min, max). Base of
	/// <see cref="NumRange"/> and <see cref="StringRange"/>.
	/// </summary>
	public class Range<T> : IEnumerable<T>, IComparable
	{
		public Range()
		{
		}

		public Range(T[] arrInit, RangeSortMode sortMode)
		{
			Init(arrInit, sortMode);
		}

		public Range(T min, T max)
		{
			Init(min, max);
		}

		/// <summary>
		/// The range becomes the interval from min to max; the list holds its two ends.
		/// </summary>
		public void Init(T min, T max)
		{
			m_lstValues.Clear();
			m_lstValues.Add(min);
			if (m_oComparer.Compare(min, max) != 0) {
				m_lstValues.Add(max);
			}
			m_Min = min;
			m_Max = max;
			m_bInterval = true;
		}

		public void Init(T[] arrInit, RangeSortMode sortMode)
		{
			m_eSortMode = sortMode;
			m_bInterval = false;
			m_lstValues.Clear();
			m_lstValues.AddRange(arrInit);
			if (m_eSortMode == RangeSortMode.Sorted) {
				m_lstValues.Sort(m_oComparer);
			}
		}

		/// <summary>
		/// Appends a single value; the range is a list of values from then on.
		/// </summary>
		public void Add(T value)
		{
			m_bInterval = false;
			m_lstValues.Add(value);
			if (m_eSortMode == RangeSortMode.Sorted) {
				m_lstValues.Sort(m_oComparer);
			}
		}

		public T Min
		{
			get {
				if (m_bInterval) {
					return m_Min;
				}
				T[] arr = ToArray();
				T min = arr.Length > 0 ? arr[0] : default(T);
				foreach (T value in arr) {
					if (m_oComparer.Compare(value, min) < 0) {
						min = value;
					}
				}
				return min;
			}
		}

		public T Max
		{
			get {
				if (m_bInterval) {
					return m_Max;
				}
				T[] arr = ToArray();
				T max = arr.Length > 0 ? arr[0] : default(T);
				foreach (T value in arr) {
					if (m_oComparer.Compare(value, max) > 0) {
						max = value;
					}
				}
				return max;
			}
		}

		/// <summary>
		/// First value in stored order.
		/// </summary>
		public T First
		{
			get { return ToArray()[0]; }
		}

		/// <summary>
		/// Last value in stored order.
		/// </summary>
		public T Last
		{
			get {
				T[] arr = ToArray();
				return arr[arr.Length - 1];
			}
		}

		public virtual int Count
		{
			get { return m_lstValues.Count; }
		}

		public virtual T[] ToArray()
		{
			return m_lstValues.ToArray();
		}

		/// <summary>
		/// An interval contains every value between its ends, a list only its members.
		/// </summary>
		public virtual bool Exists(T value)
		{
			if (m_bInterval) {
				return m_oComparer.Compare(value, m_Min) >= 0 && m_oComparer.Compare(value, m_Max) <= 0;
			}
			return m_lstValues.Contains(value);
		}

		public int IndexOf(T value)
		{
			return Array.IndexOf(ToArray(), value);
		}

		public T this[int index]
		{
			get { return ToArray()[index]; }
			set {
				m_bInterval = false;
				m_lstValues[index] = value;
			}
		}

		/// <summary>
		/// Compares the values one by one, then the number of values; anything that is not a
		/// range of the same type gives -2.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			Range<T> oth = obj as Range<T>;
			if (oth == null) {
				return -2;
			}
			T[] arrThis = ToArray();
			T[] arrOth = oth.ToArray();
			for (int i = 0; i < arrThis.Length && i < arrOth.Length; i++) {
				int res = m_oComparer.Compare(arrThis[i], arrOth[i]);
				if (res != 0) {
					return res;
				}
			}
			return arrThis.Length.CompareTo(arrOth.Length);
		}

		/// <summary>
		/// "min~max" for an interval, "a|b|c" for a list; both forms parse back.
		/// </summary>
		public override string ToString()
		{
			if (m_bInterval) {
				return m_Min + "~" + m_Max;
			}
			StringBuilder sb = new StringBuilder();
			foreach (T value in m_lstValues) {
				if (sb.Length > 0) {
					sb.Append('|');
				}
				sb.Append(value);
			}
			return sb.ToString();
		}

		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private List<T> m_lstValues = new List<T>();
		private RangeSortMode m_eSortMode = RangeSortMode.Unsorted;
		private bool m_bInterval = false;
		private T m_Min;
		private T m_Max;
		private IComparer<T> m_oComparer = Comparer<T>.Default;
	}
}
