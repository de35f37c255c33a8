namespace Garlario.At.Communication.Port.SIM.SunriseMini
{
    /// <summary>
    /// Error numbers of the "ERRnnn:" answers of the simulator modules.
    /// </summary>
    public class InstrumentError
    {
        public const int CmdValueWrong = 0;
        public const int CmdSyntaxError = 3;
        public const int AsyncThreadUnknownException = 500;
        public const int AsyncThreadInterrupted = 501;
        public const int AsyncThreadAborted = 502;
    }
}
