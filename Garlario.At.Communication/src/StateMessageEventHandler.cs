/*
 * Signature for OnMessageEvent, whose args carry the message number parsed as a ushort.
 */
namespace Garlario.At.Communication {
    public delegate void StateMessageHandler(DeviceIdent sender, StateMessageEventArgs e);
}
