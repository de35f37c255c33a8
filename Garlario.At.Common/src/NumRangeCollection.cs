/*
 * Holds NumRange entries built by splitting text on | and parsing each piece separately, so
 * "0~10:2|5" yields a regular range and a one-value list. ToString joins the ranges' texts back
 * with |.
 */
using System;
using System.Collections.ObjectModel;

namespace Garlario.At.Common
{
	public class NumRangeCollection : Collection<NumRange>
	{
		public NumRangeCollection(string range)
		{
			string[] ranges = range.Split('|');
			string r;
			foreach (string part in ranges) {
				r = part;
				Add(new NumRange(r));
			}
		}

		public override string ToString()
		{
			string result = string.Empty;
			string r;
			foreach (NumRange numRange in this) {
				r = numRange.ToString();
				if (string.IsNullOrEmpty(result)) {
					result = r;
				} else {
					result = string.Format("{0}|{1}", result, r);
				}
			}

			return result;
		}
	}
}
