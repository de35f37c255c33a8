namespace Garlario.At.Measurement.Server
{
    using Garlario.At.Common;
	
	/// <summary>
	/// Base for RunTicker 
	/// </summary>
	public abstract class RunTickerBase
	{
		/// <summary>
		/// Return internal TickCount os TimoutTicker.  
		/// </summary>
        public static IRunTicker TickCount 
        { 
			get
			{
                // Scales the millisecond tick to microseconds, so the resolution stays at one
                // millisecond; example: 1500 ms gives 1500000 µs.
                return new RunTicker((ulong)(TimeoutTicker.TickCount * 1000L));
			}
		}

		/// <summary>
		/// Return internal TickCount of System (in MicroSeconds)
		/// </summary>
        public static ulong SystemTickCountInMicroSeconds
        {
            get
            { 
				// A negative tick count would wrap to a huge unsigned value in this cast.
				return (ulong)(TimeoutTicker.TickCount * 1000L);
            }
        }

		/// <summary>
		/// Return internal TickCount of System (in MilliSeconds)
		/// </summary>
        public static ulong SystemTickCountInMilliSeconds
        {
            get
            {
                return (ulong)TimeoutTicker.TickCount;
            }
        }
	}

	/// <summary>
	/// RunTicker based on TimeoutTicker
	/// </summary>
	public class RunTicker : RunTickerBase, IRunTicker
    {
        private ulong m_MicroSeconds;
        private ulong m_SystemMicroSeconds;
        private long m_DurationMicroSeconds;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="MicroSeconds"></param>
        public RunTicker(ulong MicroSeconds)
        {
            m_MicroSeconds = MicroSeconds;
            // Records the creation time so a caller can measure elapsed time from it.
            m_SystemMicroSeconds = (ulong)(TimeoutTicker.TickCount * 1000L);
        }

        /// <summary>
        /// Constructor with duration.
        /// </summary>
        /// <param name="MicroSeconds"></param>
        /// <param name="durationMicroSeconds"></param>
        public RunTicker(ulong MicroSeconds, long durationMicroSeconds)
        {
            m_MicroSeconds = MicroSeconds;
            m_SystemMicroSeconds = (ulong)(TimeoutTicker.TickCount * 1000L);
            // Negative means unlimited and 0 means test only, as stated for DurationMicroSeconds.
            m_DurationMicroSeconds = durationMicroSeconds;
        }

        /// <summary>
        /// Set/Get the microsecond of the system
        /// </summary>
        public ulong MicroSeconds
        {
            get
            {
                return m_MicroSeconds;
            }
            set
            {
                m_MicroSeconds = value;
            }
        }

        /// <summary>
        /// Set/Get the milisecond of the system
        /// </summary>
        public uint MilliSeconds
        {
            get
            {
                // Truncates: 1999 µs gives 1 ms; values above uint range wrap.
                return (uint)(m_MicroSeconds / 1000);
            }
            set
            {
                // The 1000UL product widens to ulong, so it cannot overflow.
                m_MicroSeconds = value * 1000UL;
            }
        }

        /// <summary>
        /// Relative delay in microseconds. Negative number means unlimited, 0 means test only.  
        /// </summary>
        public long DurationMicroSeconds
        {
            get
            {
                return m_DurationMicroSeconds;
            }
            set
            {
                m_DurationMicroSeconds = value;
            }
        }

        /// <summary>
        /// Relative delay in milliseconds. Negative number means unlimited, 0 means test only.  
        /// </summary>
        public int DurationMilliSeconds
        {
            get
            {
                // Truncates toward zero: -1500 µs gives -1 ms, which still reads as unlimited.
                return (int)(m_DurationMicroSeconds / 1000);
            }
            set
            {
                m_DurationMicroSeconds = value * 1000L;
            }
        }

		/// <summary>
		/// Tick Count of System in MicroSeconds
		/// </summary>
        public ulong SystemMicroSeconds
        {
            get
            {
                return m_SystemMicroSeconds;
            }
        }

		/// <summary>
		/// Tick Count of System in MilliSeconds
		/// </summary>
        public uint SystemMilliSeconds
        {
            get
            {
                return (uint)(m_SystemMicroSeconds / 1000);
            }
        }
	}
}
