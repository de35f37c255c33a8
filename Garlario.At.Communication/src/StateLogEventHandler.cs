/*
 * Signature for the watcher's OnLogEvent, with the affected DeviceIdent as sender.
 */
namespace Garlario.At.Communication {

    public delegate void StateLogHandler(DeviceIdent sender, StateLogEventArgs e);
}
