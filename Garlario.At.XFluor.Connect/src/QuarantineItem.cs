/*
 * Holds an ActivityNotification together with the local time it was wrapped, so callers can tell
 * when its waiting period has passed. TimeExpired compares the elapsed time with a per-item span,
 * which is 500 ms unless the second constructor supplies another.
 */
using System;
using Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.Connect
{
  #region class QuarantineItem

  internal class QuarantineItem
  {
    #region private fields

    private DateTime m_oInsertionTime;
    private ActivityNotification m_oActivity;

    #endregion private fields

    /// <summary>
    /// waiting time for queue entries
    /// </summary>
    private TimeSpan m_oTimeSpan = new TimeSpan(0, 0, 0, 0, 500);

    #region ctor

    public QuarantineItem(ActivityNotification oActivity)
    {
      m_oActivity = oActivity;
      m_oInsertionTime = System.DateTime.Now;
    }

    /// <summary>
    /// Constructor with TimeSpan parameter
    /// </summary>
    public QuarantineItem(ActivityNotification oActivity, TimeSpan oTimeSpan)
    {
      m_oActivity = oActivity;
      m_oInsertionTime = System.DateTime.Now;
      m_oTimeSpan = oTimeSpan;
    }

    #endregion ctor

    #region public property

    public ActivityNotification ActivityNotification
    {
      get
      {
        return this.m_oActivity;
      }
    }

    public bool TimeExpired
    {
      get
      {
        // The comparison is strict, so with the default span an item checked exactly 500 ms after
        // construction is not yet expired; because DateTime.Now is local time, a clock change
        // shifts the result.
        return (System.DateTime.Now - m_oInsertionTime) > m_oTimeSpan;
      }
    }

    #endregion public property
  }

  #endregion class QuarantineItem
}
