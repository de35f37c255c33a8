namespace Garlario.At.Communication.Port.SIM.Common
{
    /// <summary>
    /// Interface for simulation modules
    /// </summary>
    public interface ISimulatorModule
    {
        /// <summary>
        /// Set plugin to initial state
        /// </summary>
        void Initialize();
        /// <summary>
        /// forward command to plugin
        /// </summary>
        bool HandleCommand(string sDecodedCmd);
    }
}
