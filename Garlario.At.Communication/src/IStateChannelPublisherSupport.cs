namespace Garlario.At.Communication {

    /// <summary>
    /// Publisher manager interface. Manager publisher routing events to IPublisher interface
    /// </summary>
    public interface IStateChannelPublisherSupport {

        #region Public Methods

        /// <summary>
        /// Add a publisher to a StateChannel
        /// </summary>
        /// <param name="oDevice">The device identifier</param>
        /// <param name="oPublisher">The publisher</param>
        void Subscribe(DeviceIdent oDevice, IPublisher oPublisher);

        /// <summary>
        /// Remove a publisher from a StateChannel
        /// </summary>
        /// <param name="oDevice">The device identifier</param>
        /// <param name="oPublisher">The publisher</param>
        void Unsubscribe(DeviceIdent oDevice, IPublisher oPublisher);

        #endregion
    }
}
