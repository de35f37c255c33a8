/*
 * Signature for the watcher's OnDeviceIdentityEvent, passing the affected DeviceIdent as sender.
 */
namespace Garlario.At.Communication {
    public delegate void DeviceIdentityHandler(DeviceIdent sender, DeviceIdentityEventArgs e);
}
