// Stand-in for Garlario.At.Win32.PowerManagement (Windows SetThreadExecutionState): there is no Windows power manager
// here; the stand-in keeps the requested state and hands back the one before, as the callers restore it.
namespace Garlario.At.Win32
{
    public static class PowerManagement
    {
        private static bool s_bStandbyDisabled = false;
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Keeps the system from standby (true) or allows it again (false); returns the previous setting.
        /// </summary>
        public static bool DisableStandbySystem(bool bDisable)
        {
            lock (s_Lock)
            {
                bool bOld = s_bStandbyDisabled;
                s_bStandbyDisabled = bDisable;
                return bOld;
            }
        }
    }
}
