/*
 * Detection that takes a ping item list and returns responding devices; IPort.GetPortPingDetection
 * supplies it.
 */
namespace Garlario.At.Communication.Port {

    public interface IPortPingDetection {

        #region Public Methods
        DeviceOnPort[] PingDevicesOnPort(PingDetectionItemList pingList);
        #endregion

        #region Public Properties

        #endregion
    }
}
