namespace Garlario.At.Communication {
  /// <summary>
  ///   Parameter identificator of the messages 
  /// </summary>
  public class FWS_PID {
    /// <summary>
    ///   Identification when connecting
    /// </summary>
    public const string IDENT = "0";
    /// <summary>
    ///   Keep alive ping from Client to Server
    /// </summary>
    public const string KEEPALIVE = "1";
    /// <summary>
    ///   Modlue state switches from Server to Client
    /// </summary>
    public const string MODSWITCH = "2";
    /// <summary>
    ///   Module state value from server to cleint
    /// </summary>
    public const string MODVALUE = "3";
    /// <summary>
    ///   Messages accross the whole framework, from Server to Client only
    /// </summary>
    public const string MESSAGE = "4";
    /// <summary>
    ///   Logentries across the whole framework, from server to clint only
    /// </summary>
    public const string LOGENTRY = "5";
  }
}
