using System.Diagnostics;

namespace Garlario.At.Common
{
	/// <summary>
	/// Measures a timeout in milliseconds on a monotonic clock. The time runs from construction
	/// or from the last Start.
	/// </summary>
	public class TimeoutTicker
	{
		public TimeoutTicker()
			: this(0)
		{
		}

		public TimeoutTicker(long timeoutMs)
		{
			m_lTimeout = timeoutMs;
			m_lStart = TickCount;
		}

		/// <summary>
		/// Milliseconds since an arbitrary fixed point, never going back.
		/// </summary>
		public static long TickCount
		{
			get { return s_oClock.ElapsedMilliseconds; }
		}

		public void Start()
		{
			m_lStart = TickCount;
		}

		public bool IsTimeout()
		{
			return Current >= m_lTimeout;
		}

		/// <summary>
		/// Milliseconds elapsed since the start.
		/// </summary>
		public long Current
		{
			get { return TickCount - m_lStart; }
		}

		/// <summary>
		/// Milliseconds left until the timeout, 0 once it is reached.
		/// </summary>
		public long RemainingTicks
		{
			get {
				long lRemaining = m_lTimeout - Current;
				return lRemaining > 0 ? lRemaining : 0;
			}
		}

		private static readonly Stopwatch s_oClock = Stopwatch.StartNew();
		private long m_lTimeout;
		private long m_lStart;
	}
}
