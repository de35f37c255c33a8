namespace Garlario.At.Communication {
    /// <summary>
    /// Interface to watch channel changes
    /// </summary>
    public interface IStateChannelWatcher {

        #region Public Events

        /// <summary>
        /// Triggered if device identification has been changed
        /// </summary>
        event DeviceIdentityHandler OnDeviceIdentityEvent;

        /// <summary>
        /// Triggered if StateInfo changed
        /// </summary>
        event StateInfoHandler OnInfoEvent;

        /// <summary>
        /// Triggered if Log message arrived
        /// </summary>
        event StateLogHandler OnLogEvent;

        /// <summary>
        /// Triggered if user defined message arrived
        /// </summary>
        event StateMessageHandler OnMessageEvent;

        /// <summary>
        /// Triggered if any value changed
        /// </summary>
        event StateValueHandler OnValueEvent;

        /// <summary>
        /// Watcher status event if different
        /// </summary>
        event WatcherStatusHandler OnWatcherStatus;

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the ChannelStatus of a device
        /// </summary>
        ChannelStatus this[DeviceIdent oDevice] { get; }

        #endregion
    }
}
