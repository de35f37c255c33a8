/*
 * Keeps three independent label-keyed tables for mirror text, gain and Z position. Each setter
 * inserts or overwrites, and each getter falls back to a default for an unknown label.
 */
using System.Collections.Generic;

namespace Garlario.At.Common.Results
{
  public class PrepareSettings
  {
    #region Attributes

    private Dictionary<string, string> m_oDictMirrors = new Dictionary<string, string>();
    private Dictionary<string, int> m_oDictGains = new Dictionary<string, int>();
    private Dictionary<string, int> m_oDictZPositions = new Dictionary<string, int>();

    #endregion

    #region Methods

    /// <summary>
    /// A null label makes the Dictionary throw ArgumentNullException; all six setters and getters
    /// share this.
    /// </summary>
    public void SetMirrorAt(string sLabel, string sMirror)
    {
      if (m_oDictMirrors.ContainsKey(sLabel))
        m_oDictMirrors[sLabel] = sMirror;
      else
        m_oDictMirrors.Add(sLabel, sMirror);
    }

    public string GetMirrorAt(string sLabel)
    {
      // An unknown label yields an empty string here, and the int getters yield 0, so a stored 0
      // or empty value cannot be told apart from a missing label.
      string retValue = "";

      if (m_oDictMirrors.ContainsKey(sLabel))
        retValue = m_oDictMirrors[sLabel];

      return retValue;
    }

    public void SetGainAt(string sLabel, int iGain)
    {
      if (m_oDictGains.ContainsKey(sLabel))
        m_oDictGains[sLabel] = iGain;
      else
        m_oDictGains.Add(sLabel, iGain);
    }

    public int GetGainAt(string sLabel)
    {
      int retValue = 0;

      if (m_oDictGains.ContainsKey(sLabel))
        retValue = m_oDictGains[sLabel];

      return retValue;
    }

    public void SetZPositionAt(string sLabel, int iZPosition)
    {
      if (m_oDictZPositions.ContainsKey(sLabel))
        m_oDictZPositions[sLabel] = iZPosition;
      else
        m_oDictZPositions.Add(sLabel, iZPosition);
    }

    public int GetZPositionAt(string sLabel)
    {
      int retValue = 0;

      if (m_oDictZPositions.ContainsKey(sLabel))
        retValue = m_oDictZPositions[sLabel];

      return retValue;
    }
    #endregion
  }
}
