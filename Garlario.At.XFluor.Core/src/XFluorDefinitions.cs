/*
 * Device event enum with two names for value 0, plus a blanking callback.
 */
namespace Garlario.At.XFluor.Core {
    public enum XFluorDeviceEvent : int {
        NqBlanking = 0,
        OnNqBlanking = NqBlanking
    }

    public delegate void StartBlankingHandler();
}
