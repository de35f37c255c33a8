/*
 * Lets a simulator hand out its state channels, each of which can start and stop reading.
 */
namespace Garlario.At.Communication.Port {
    public interface ISimulatorWithStateChannel {

        IStateChannel[] GetChannels();
    }
}
