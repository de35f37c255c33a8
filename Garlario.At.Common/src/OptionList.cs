using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Garlario.At.Common
{
	/// <summary>
	/// The <see cref="Garlario.At.Common.OptionList">OptionList</see> class represents a list of 
	/// <see cref="Garlario.At.Common.Option">Option</see> objects.
	/// </summary>
	public class OptionList : List<Option>
	{
		/// <summary>
		/// Append options using the syntax "a, b(ba), c(cb|cc). But not implemented.
		/// </summary>
		/// <param name="sOptionStr"></param>
		public void AppendOptions ( string sOptionStr )
		{
			// The input is upper-cased first, so every stored option string is upper case; a null
			// input throws here.
			string sList = sOptionStr.ToUpper();

			// Only the "option" captures are used; any "suboption" group in parentheses is matched
			// but never added.
			Regex rex = new Regex(
				"((?<option>\\w+)\\|?)*(\\(((?<suboption>\\w+)\\|?)+\\))?",
				RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);


			// Match returns only the first match, so options after a separator the pattern cannot
			// cross are never read.
			Match m = rex.Match(sList);

			if (m.Success)
			{
				foreach (Capture capture in m.Groups["option"].Captures)
				{
					// The starred group can capture empty strings; these are skipped so no blank
					// option is added.
					if (capture.Length > 0)
					{
						string sOption = capture.Value;
						Add(new Option(sOption));
					}
				}
			}
		}

		/// <summary>
		/// is the option currently available.
		/// </summary>
		/// <param name="sOption">The option string to test</param>
		/// <returns>true if in the list</returns>
		public bool IsAvailable ( string sOption )
		{
			// A length of Int32.MaxValue compares the whole strings, so this is an exact,
			// case-insensitive match.
			return IsAvailable(sOption, Int32.MaxValue, true);
		}

		/// <summary>
		/// is the option currently available.
		/// </summary>
		/// <param name="sOption">The option string to test</param>
		/// <param name="length">number of chars to test</param>
		/// /// <param name="ignoreCase">should that test case insensitive?</param>
		/// <returns>true if exists in the list</returns>
		public bool IsAvailable ( string sOption, int length, bool ignoreCase )
		{
			foreach (Option item in this)
			{
				// Only the first length chars are compared, so a short length gives a prefix
				// match; e.g. "LC" with length 2 matches "LCX".
				if (String.Compare(sOption, 0, item.OptionStr, 0, length, ignoreCase) == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// find an option in the list.
		/// </summary>
		/// <param name="sName">The option string to find</param>
		/// <param name="ignoreCase">should that find case insensitive?</param>
		/// <returns>returns the option or null, if not in the list</returns>
		public Option Find ( string sName, bool ignoreCase )
		{
			return Find(foo => String.Compare(sName, foo.OptionStr, ignoreCase) == 0);
		}

		/// <summary>
		/// Removes the option from the list
		/// </summary>
		/// <param name="sName">The option string to remove</param>
		/// <param name="ignoreCase">should the search be case insensitive?</param>
		public void Remove ( string sName, bool ignoreCase )
		{
			// If nothing is found, Find returns null and List.Remove(null) returns false, so a
			// missing name is ignored.
			Remove(Find(sName, ignoreCase));
		}

		/// <summary>
		/// Creates a x|y|z list string.
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			// An empty list gives an empty string; otherwise options are joined with '|', e.g.
			// "A|B|C".
			string text = "";
			foreach (Option item in this)
			{
				if (text.Length > 0)
				{
					text = text + '|' + item.OptionStr ;
				}
				else
				{
					text = item.OptionStr ;
				}
			}
			return text;
		}
	}
}
