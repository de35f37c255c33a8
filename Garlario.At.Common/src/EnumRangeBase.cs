using System;

namespace Garlario.At.Common
{
	/// <summary>
	/// A range of enum values, parsed from names: "A|B|C" lists values, "A~C" is the interval
	/// between two values.
	/// </summary>
	public class EnumRange<T> : Range<T>
	{
		public EnumRange()
		{
		}

		/// <summary>
		/// Returns false when a name is not a value of T.
		/// </summary>
		public bool Parse(string sRange)
		{
			string[] arrNames = sRange.Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
			try {
				if (arrNames.Length == 1 && arrNames[0].Contains("~")) {
					string[] arrEnds = arrNames[0].Split('~');
					Init(ToEnum(arrEnds[0]), ToEnum(arrEnds[1]));
				} else {
					Init(new T[0], RangeSortMode.Unsorted);
					foreach (string sName in arrNames) {
						Add(ToEnum(sName));
					}
				}
			} catch (ArgumentException) {
				return false;
			}
			return true;
		}

		private static T ToEnum(string sName)
		{
			return (T)Enum.Parse(typeof(T), sName.Trim());
		}
	}
}
