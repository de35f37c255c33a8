/*
 * Signature for the watcher's OnInfoEvent, with the affected DeviceIdent as sender.
 */
namespace Garlario.At.Communication {
    public delegate void StateInfoHandler(DeviceIdent sender, StateInfoEventArgs e);
}
