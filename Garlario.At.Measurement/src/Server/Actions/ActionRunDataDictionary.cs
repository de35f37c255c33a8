namespace Garlario.At.Measurement.Server.Actions
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Dictionay class for runtime data (objects) of IMeasurementAction's
	/// </summary>
	public class ActionRunDataDictionary : Dictionary<string, object>
    {
		/// <summary>
		/// Set (and change) an object in the Dictionary
		/// </summary>
		/// <param name="key"></param>
        /// <param name="newData"></param>
        public void Set(string key, object newData)
        {
            object oldObject;

            // Add or replace; the indexer alone would do the same.
            if (TryGetValue(key, out oldObject))
            {
                this[key] = newData;
            }
            else
		    {
			    Add(key, newData);
		    }
        }

		/// <summary>
		/// Get an object from Dictionary
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public object Get(string key)
        {
            object oldObject;
            
            if (TryGetValue(key, out oldObject))
            {
                return oldObject;
            }

            // Returns null for a missing key, which cannot be told apart from a stored null.
            return null;
        }

		/// <summary>
		/// Has object this key?
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
        public bool Contains(string key)
        {
            return this.ContainsKey(key);
        }
	}
}
