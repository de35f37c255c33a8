/*
 * Signature for the watcher's OnValueEvent, with the affected DeviceIdent as sender.
 */
namespace Garlario.At.Communication {

    public delegate void StateValueHandler(DeviceIdent sender, StateValueEventArgs e);
}
