using System.Diagnostics;

namespace Garlario.At.Common
{
	/// <summary>
	/// Measures the time between start and stop.
	/// </summary>
	public class Profiler
	{
		public Profiler(string sName)
		{
			m_sName = sName;
		}

		public void start()
		{
			m_oWatch.Reset();
			m_oWatch.Start();
		}

		public void stop()
		{
			m_oWatch.Stop();
		}

		/// <summary>
		/// Milliseconds between the last start and stop.
		/// </summary>
		public double duration
		{
			get { return m_oWatch.Elapsed.TotalMilliseconds; }
		}

		private string m_sName;
		private Stopwatch m_oWatch = new Stopwatch();
	}
}
