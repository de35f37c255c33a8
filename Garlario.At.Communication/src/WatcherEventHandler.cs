/*
 * Signature for OnWatcherStatus, whose WatcherEventArgs carry the device's ChannelStatus.
 */
namespace Garlario.At.Communication {

    public delegate void WatcherStatusHandler(DeviceIdent sender, WatcherEventArgs e);
}
