namespace Garlario.At.Communication {

    /// <summary>
    /// Besides the two steady states, the pending values cover the gap between a start or stop
    /// request and its completion.
    /// </summary>
    public enum ChannelStatus {
        NotWatching,
        Watching,
        StopPending,
        StartPending
    }
}
