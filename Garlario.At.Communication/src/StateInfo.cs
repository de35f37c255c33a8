/*
 * State values reported through IPublisher.OnChanged for a module id and index.
 */
namespace Garlario.At.Communication {

    public enum StateInfo {
        None = 0,
        On = 1,
        Off = 2,
        In = 3,
        Out = 4,
        Any = 65535
    }
}
