/*
 * Signature for a plain string message, stored in IPort.InstrumentNotification.
 */
namespace Garlario.At.Communication.Port {

    public delegate void InstrumentNotification(string message);
}
