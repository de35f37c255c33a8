namespace Garlario.At.Communication {

    /// <summary>
    /// The publisher interface can be used to inform any publisher about state changes.
    /// The publisher must be registered with IStateChannelPublisher Interface for a 
    /// device via the PublisherManager ( IStateChannelPublisherSupport.Subscribe(),... ).
    /// </summary>
    public interface IPublisher {

        #region Public Members

        /// <summary>
        /// Called when channel has been started
        /// </summary>
        void OnStarted();

        /// <summary>
        /// Called when channel has been stopped
        /// </summary>
        void OnStopped();

        /// <summary>
        /// Called when try connect procedure was called
        /// </summary>
        void OnTryConnect();

        /// <summary>
        /// Called when the connect procedure has been finished
        /// </summary>
        /// <param name="bConnected">True if device is connected</param>
        void OnConnected(bool bConnected);

        /// <summary>
        /// Called if device has been disconnectd
        /// </summary>
        void OnDisconnected();

        /// <summary>
        /// Called if new ident is detected
        /// </summary>
        /// <param name="oIdent">DeviceIdent</param>
        void OnIdent(DeviceIdent oIdent);

        /// <summary>
        /// Called if new message is detected
        /// </summary>
        /// <param name="sMessage">For data extraction use Garlario.At.Common library</param>
        void OnMessage(ushort sMessage);

        /// <summary>
        /// Logging information
        /// </summary>
        /// <param name="sMessage">Message</param>
        void OnLogging(string sMessage);

        /// <summary>
        /// Called if ModulId/ModulIndex combi is changed to a new boolean value (value==true -> StateInfo on, value != true -> StateInfo off)
        /// </summary>
        /// <param name="nModulId">Modul Id</param>
        /// <param name="nModulIndex">Index in modul</param>
        /// <param name="eStateInfo">State info</param>
        void OnChanged(ushort nModulId, ushort nModulIndex, StateInfo eStateInfo);

        /// <summary>
        /// Use only with Garlario.At.Common library
        /// </summary>
        /// <param name="nModulId">Modul Id</param>
        /// <param name="nModulIndex">Index in modul</param>
        /// <param name="nValue">Value</param>
        void OnChanged(ushort nModulId, ushort nModulIndex, float nValue);
        #endregion
    }
}
