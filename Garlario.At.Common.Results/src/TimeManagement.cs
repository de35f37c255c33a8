/*
 * Stores two timestamps, each with a separate validity flag, plus a counter and a map from
 * unsigned keys to ints. Nothing links a flag to its timestamp.
 */
using System;
using System.Collections.Generic;

namespace Garlario.At.Common.Results
{
  public class TimeManagement
  {
    #region Attributes


    bool m_bFirstTimeStampValid = false;
    bool m_bCycleTimeStampValid = false;
    private DateTime m_oFirstLoopTime;
    private DateTime m_oCycleLoopTime;
    private int m_nCycleTicker = 0;
    private Dictionary<UInt32, int> m_oDictCycleTickerStart = new Dictionary<UInt32, int>();
    #endregion

    #region Properties

    public DateTime FirstLoopTime
    {
      get { return m_oFirstLoopTime; }
      set { m_oFirstLoopTime = value; }
    }

    public bool FirstTimeStampValid
    {
      get { return m_bFirstTimeStampValid; }
      set { m_bFirstTimeStampValid = value; }
    }

    public DateTime CycleLoopTime
    {
      get { return m_oCycleLoopTime; }
      set { m_oCycleLoopTime = value; }
    }

    public bool CycleTimeStampValid
    {
      get { return m_bCycleTimeStampValid; }
      set { m_bCycleTimeStampValid = value; }
    }

    public int CycleTicker
    {
      get { return m_nCycleTicker; }
      set { m_nCycleTicker = value; }
    }

    /// <summary>
    /// The setter copies entries into the existing dictionary instead of keeping the passed one.
    /// References from the getter therefore stay current, and later edits to the source map are not
    /// seen. A null value throws only after Clear has already emptied the map.
    /// </summary>
    public Dictionary<UInt32, int> DictCycleTicker
    {
      get { return m_oDictCycleTickerStart; }
      set
      {
        m_oDictCycleTickerStart.Clear();
        foreach (var kvp in value)
          m_oDictCycleTickerStart.Add(kvp.Key, kvp.Value);
      }
    }
    #endregion
  }
}
