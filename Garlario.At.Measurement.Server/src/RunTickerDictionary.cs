using System;
using System.Collections.Generic;

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// Run tickers of one run, keyed by name, by ID or by ID and name (each kind of key its own
    /// entry). Setting a key again replaces its ticker; an unknown key gives null.
    /// </summary>
    public class RunTickerDictionary : IRunTickers
    {
        private readonly Dictionary<string, IRunTicker> m_oTickers = new Dictionary<string, IRunTicker>();

        public void SetTicker(String key, IRunTicker ticker)
        {
            Set("N:" + key, ticker);
        }

        public void SetTicker(Int32 keyID, IRunTicker ticker)
        {
            Set("I:" + keyID, ticker);
        }

        public void SetTicker(Int32 keyID, String keyName, IRunTicker ticker)
        {
            Set(keyID + ":" + keyName, ticker);
        }

        public IRunTicker GetTicker(String key)
        {
            return Get("N:" + key);
        }

        public IRunTicker GetTicker(Int32 keyID)
        {
            return Get("I:" + keyID);
        }

        public IRunTicker GetTicker(Int32 keyID, String keyName)
        {
            return Get(keyID + ":" + keyName);
        }

        private void Set(string sKey, IRunTicker ticker)
        {
            lock (m_oTickers)
            {
                m_oTickers[sKey] = ticker;
            }
        }

        private IRunTicker Get(string sKey)
        {
            lock (m_oTickers)
            {
                IRunTicker ticker;
                return m_oTickers.TryGetValue(sKey, out ticker) ? ticker : null;
            }
        }
    }
}
