#region Usings

using System;

using Garlario.At.Measurement;
using Garlario.At.Common.Results;


#endregion

namespace Garlario.At.Measurement.Server
{
    /// <summary>
    /// Kinetic state, contains kinetic runtime variables
    /// </summary>
    public class KineticState : IKineticState
    {
        private bool m_bRunKineticAsStackerKinetic = false;

        /// <summary>
        /// parameter if the kinetic should be scheduled differently if kinetic and stacker kinetic are put together
        /// </summary>
        public bool RunKineticAsStackerKinetic
        {
            get { return m_bRunKineticAsStackerKinetic; }
            set { m_bRunKineticAsStackerKinetic = value; }
        }

        /// <summary>
        /// Stays 0 until it is set, and is reused as the loop count limit when running in duration
        /// mode.
        /// </summary>
        private int m_nNrOfLoops = 0;

        /// <summary>
        /// get/set how often the current kinetic loop is repeated
        /// (takes the same values for Duration)
        /// </summary>
        public int NrOfLoops
        {
            get { return m_nNrOfLoops; }
            set { m_nNrOfLoops = value; }
        }

        private int m_nCurrentCycle = 0;

        /// <summary>
        /// get/set the current cycle
        /// (takes the same values for Duration)
        /// </summary>
        public int CurrentCycle
        {
            get { return m_nCurrentCycle; }
            set { m_nCurrentCycle = value; }
        }


        private PlateSettings m_oCurrentPlateSettings;
        /// <summary>
        /// get/set the PlateSettings, which belong to the plate being currently processed
        /// </summary>
        public PlateSettings CurrentPlateSettings
        {
            get { return m_oCurrentPlateSettings; }
            set { m_oCurrentPlateSettings = value; }
        }


        private bool m_bUseDuration = false;
        /// <summary>
        /// if true, duration is used to control end of loop
        /// </summary>
        public bool UseDuration
        {
            get { return m_bUseDuration; }
            set { m_bUseDuration = value; }
        }

        /// <summary>
        /// Only applies while UseDuration is true; in that mode NrOfLoops and CurrentCycle keep the
        /// same meaning.
        /// </summary>
        private TimeSpan m_oDuration = TimeSpan.Zero;
        /// <summary>
        /// set duration, when running kinetic in duration mode and quits after duration is reached
        /// (takes the same values for NrOfLoops and CurrentCycle)
        /// </summary>
        public TimeSpan Duration
        {
            get { return m_oDuration; }
            set { m_oDuration = value; }
        }


        /// <summary>
        /// Reset clears this flag, so a value set during one loop does not carry over into the
        /// next.
        /// </summary>
        private bool m_bIsLastCycle = false;

        /// <summary>
        /// gets/sets an indication whether this cycle is the last cycle of the kinetic.
        /// set to true to request latest possible loading of up up to next max. concurrency
        /// </summary>
        public bool IsLastCycle
        {
            get { return m_bIsLastCycle; }
            set { m_bIsLastCycle = value; }
        }

        /// <summary>
        /// resets KineticState to default values
        /// (prepares for processing the next kinetic loop)
        /// </summary>
        public void Reset()
        {
            m_bRunKineticAsStackerKinetic = false;

            m_nNrOfLoops = 0;
            m_nCurrentCycle = 0;
            // A fresh PlateSettings replaces the old object rather than leaving the property null,
            // so callers can read it straight after Reset.
            m_oCurrentPlateSettings = new PlateSettings();

            m_bUseDuration = false;
            m_oDuration = TimeSpan.Zero;
            m_bIsLastCycle = false;
        }
    }
}
