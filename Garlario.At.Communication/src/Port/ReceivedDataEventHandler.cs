/*
 * Signature for handlers that receive a ReceivedDataEventArgs together with the sending object.
 */
namespace Garlario.At.Communication.Port {

    public delegate void ReceivedDataEventHandler(object sender, ReceivedDataEventArgs e);
}
