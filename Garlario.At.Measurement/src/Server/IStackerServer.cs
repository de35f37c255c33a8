namespace Garlario.At.Stacker.Server
{
    /// <summary>
    /// Server of a connected stacker, offered by the measurement server.
    /// </summary>
    public interface IStackerServer
    {
    }
}
