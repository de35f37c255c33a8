using System;
using System.Collections.Generic;

namespace Garlario.At.Communication.Common
{
    /// <summary>
    /// Port parameters given as space-separated "key=value" pairs, e.g. "baud=9600 parity=none bits=8 stopbits=1".
    /// </summary>
    public class Params
    {
        private Dictionary<string, string> m_oValues = new Dictionary<string, string>();

        public Params(string sParams)
        {
            if (String.IsNullOrEmpty(sParams))
                return;

            foreach (string sPair in sParams.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = sPair.Split(new char[] { '=' }, 2);
                m_oValues[parts[0]] = parts.Length > 1 ? parts[1] : "";
            }
        }

        /// <summary>
        /// Returns the value of the key, or "" when the key is not given.
        /// </summary>
        public string GetValue(string sKey)
        {
            string sValue;
            return m_oValues.TryGetValue(sKey, out sValue) ? sValue : "";
        }
    }
}
