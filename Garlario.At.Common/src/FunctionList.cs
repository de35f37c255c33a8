/*
 * Keeps a list of Function entries parsed from text such as A(x|y)|B and skips names already
 * present, regardless of case. Lookups by name use full or prefix comparison. ToString writes the
 * entries back out joined by |.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace Garlario.At.Common
{
	public class FunctionList : List<Function>
	{
		// Insert new (unknown) functions in the first list
		public void AppendFunctions(string sFunctionStr)
		{
      string _sFunctionStr = sFunctionStr;
			Regex r = new Regex("(?<function>(\\w+(\\([\\w\\|]+\\))*))*",
                  RegexOptions.CultureInvariant 
                  | RegexOptions.ExplicitCapture);
			Match m = r.Match(_sFunctionStr);
			// The pattern also matches empty text at each | separator. Those matches have zero
			// length and are skipped, and NextMatch moves past them.
			while (m.Success) {
				if (m.Groups["function"].Length > 0) {
					string fun = m.Groups["function"].ToString();
					Function foo = new Function(fun);
					if (Find(foo.FunctionName, true) == null)
						Add(foo);
				}
				m = m.NextMatch();
			}
		}

		public bool IsAvailable(string sFunction) {
			return IsAvailable(sFunction, Int32.MaxValue, true);
		}

		public bool IsAvailable(string sFunction, string sOption) {
			OptionList opt = GetOptions(sFunction, Int32.MaxValue, true);
			if (opt == null) {
				return false;
			}

			return opt.IsAvailable(sOption);
		}

		/// <summary>
		/// Compares only the first length characters, so with length 3 "Rea" matches Read. The
		/// Int32.MaxValue overloads compare whole names case-insensitively.
		/// </summary>
		public bool IsAvailable(string sFunction, int length, bool ignoreCase)
		{
			foreach (Function f in this) {
				if (String.Compare(sFunction, 0, f.FunctionName, 0, length, ignoreCase) == 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the options of the first matching function, or null when none matches.
		/// </summary>
		public OptionList GetOptions(string sFunction, int length, bool ignoreCase)
		{
			foreach (Function f in this) {
				if (String.Compare(sFunction, 0, f.FunctionName, 0, length, ignoreCase) == 0) {
					return f.Options;
				}
			}
			return null;
		}

		public Function Find(string sName, bool ignoreCase)
		{
			return this.Find(foo => String.Compare(sName, foo.FunctionName, ignoreCase) == 0);
		}

		public void Remove(string sName, bool ignoreCase)
		{
			this.Remove(Find(sName, ignoreCase));
		}


		public override string ToString()
		{
      string result = "";
      foreach (Function ff in this) {
        if (result.Length > 0) {
          result = result + "|" + ff.FunctionName;
        } else {
          result = ff.FunctionName;
        }
        if (ff.Options.Count > 0) {
          result += String.Format("({0})", ff.Options.ToString());
        }
      }
      return result;
		}
	}
}
