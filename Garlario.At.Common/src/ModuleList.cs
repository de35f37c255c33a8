using System;
using System.Collections.Generic;

namespace Garlario.At.Common
{
	/// <summary>
	/// This class provides access to the modules that are recognized by the hardware
	/// </summary>
	public class ModuleList : List<Module>
	{
		#region public functions
		/// <summary>
		/// append some modules
		/// </summary>
		/// <param name="moduleStr"></param>
		public void AppendModules ( string moduleStr )
		{
			// Entries are separated by '|'; an empty input gives one empty entry, which the Module
			// constructor rejects.
			String[] split = moduleStr.Split('|');

			foreach (string sMod in split)
			{
				try
				{
					// Malformed entries throw FormatException and are skipped quietly; other
					// exceptions, such as OverflowException, still pass up.
					Add(new Module(sMod));
				}
				catch (System.FormatException)
				{
				}
			}
		}

		/// <summary>
		///  does this module exist in this system. For example LH is not 
		/// </summary>
		/// <param name="MODULE"></param>
		/// <returns></returns>
		public bool IsAvailable ( string MODULE )
		{
			// Int32.MaxValue compares whole short names, making this an exact, case-insensitive
			// match.
			return IsAvailable(MODULE, Int32.MaxValue, true);
		}

		/// <summary>
		/// is this module available
		/// </summary>
		/// <param name="MODULE"></param>
		/// <param name="length"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public bool IsAvailable ( string MODULE,
			int length, bool ignoreCase )
		{
			foreach (Module item in this)
			{
				// Only ShortName is compared; length limits the compare to a prefix.
				if (String.Compare(
					MODULE, 0, item.ShortName, 0, length, ignoreCase) == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// find a module by name
		/// </summary>
		/// <param name="MODULE"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public Module Find ( string MODULE, bool ignoreCase )
		{
			// Returns the first module with that short name, or null.
			return Find (foo => String.Compare(
			                      	MODULE, foo.ShortName, ignoreCase) == 0);
		}

		/// <summary>
		/// remove module from list
		/// </summary>
		/// <param name="MODULE"></param>
		/// <param name="ignoreCase"></param>
		public void Remove ( string MODULE, bool ignoreCase )
		{
			// A name that is not found gives Remove(null), which changes nothing.
			Remove(Find(MODULE, ignoreCase));
		}

		/// <summary>
		/// creates list string: IntLnh:*lnh:left|Wa:*wa:right
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Modules are joined by '|' in the same form AppendModules splits them.
			string text = "";
			foreach (Module item in this)
			{
				if (text.Length > 0)
				{
					text = text + '|' + item.ToString();
				}
				else
				{
					text = item.ToString();
				}
			}

			return text;
		}
		#endregion
	}
}
