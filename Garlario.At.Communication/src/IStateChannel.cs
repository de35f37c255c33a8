using System;

namespace Garlario.At.Communication {

    /// <summary>
    /// State parser delegate, called with the device identifier and the message paramter array
    /// </summary>
    /// <param name="oDevice">Device identifier</param>
    /// <param name="sMsgParams">Message paramter array</param>
    public delegate void ParserDelegate(DeviceIdent oDevice, string[] sMsgParams);

    /// <summary>
    /// StateChannel interface used for StateInfoPublisher
    /// </summary>
    public interface IStateChannel : IDisposable {

        #region Public Methods

        /// <summary>
        /// Start reading from StateDevice
        /// </summary>
        void StartReading();

        /// <summary>
        /// Stop reading from StateDevice
        /// </summary>
        void StopReading();

        #endregion

        #region Public Events

        /// <summary>
        /// Using this event when data comes in and are received and parsable 
        /// </summary>
        event ParserDelegate OnParser;

        #endregion

        #region Public Properties

        /// <summary>
        /// Reports where the channel is in its start and stop cycle, including the pending states
        /// in between.
        /// </summary>
        ChannelStatus ChannelState { get; }

        /// <summary>
        /// Identifies the device this channel reads from, and it is passed as the first argument to
        /// OnParser.
        /// </summary>
        DeviceIdent DeviceIdentity { get; }

        #endregion
    }
}
