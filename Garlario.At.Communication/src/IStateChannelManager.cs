using System.Collections.Generic;

namespace Garlario.At.Communication {

    /// <summary>
    /// Interface which is used to send information to Publisher Entries (...V5MsgMgr)
    /// where we support states and informations for the device monitoring
    /// </summary>
    public interface IStateChannelManager : System.IDisposable {

        #region Public Methods

        /// <summary>
        /// Starts the managed channels, and DeviceList and Count may change once this has been
        /// called.
        /// </summary>
        void Start();

        #endregion
                
        

        #region Public Properties

        /// <summary>
        /// Number of available state information
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Structure that contains all devices
        /// </summary>
        List<DeviceIdent> DeviceList { get; }
        #endregion

        #region Events

        /// <summary>
        /// Raised when DeviceList changes, so listeners should read the list again rather than keep
        /// an older copy.
        /// </summary>
        event System.EventHandler OnDeviceListChange;
        #endregion

        #region Such

        /// <summary>
        /// Finds the state channel that belongs to the given device in DeviceList.
        /// </summary>
        IStateChannel GetChannel(DeviceIdent oDevice);
        #endregion
    }
}
