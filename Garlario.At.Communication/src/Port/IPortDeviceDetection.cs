/*
 * Detection that takes a list of validators and returns the devices found on the port;
 * IPort.GetPortDeviceDetection supplies it.
 */
namespace Garlario.At.Communication.Port {

    public interface IPortDeviceDetection {

        #region Public Methods
        DeviceOnPort[] GetDevicesOnPort(DetectionValidatorList validatorList);
        #endregion

        #region Public Properties

        #endregion
    }
}
