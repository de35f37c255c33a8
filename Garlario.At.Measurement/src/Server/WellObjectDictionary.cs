using System.Collections.Generic;

namespace Garlario.At.Measurement.Server
{
	/// <summary>
	/// Summary description for WellObjectDictionary.
	/// </summary>
    public class WellObjectDictionary : Dictionary<string, object>
    {
		/// <summary>
		/// Set string value in dictionary
		/// </summary>
		/// <param name="key"></param>
		/// <param name="sValue"></param>
        public void Set(string key, string sValue)
        {
            // Existing values are never replaced; the new text is appended with a pipe, for
            // example "a" then "b" gives "a|b".
            if (ContainsKey(key))
            {
				object oldValue = base[key];
				string newString;
				newString = oldValue + "|" + sValue;

				base[key] = newString;
			}
			else
			{
                Add(key, sValue);
			}

        }

        /// <summary>
		/// Set complete dictionary in dictionary
		/// </summary>
        /// <param name="dict"></param>
        public void Set(WellObjectDictionary dict)
        {
            // Add throws ArgumentException on any key already present, and entries added before
            // the duplicate stay in place.
            foreach (KeyValuePair<string, object> pair in dict)
            {
                Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Has dictionary this key?
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(string key)
        {
            return this.ContainsKey(key);
        }
	}
}
