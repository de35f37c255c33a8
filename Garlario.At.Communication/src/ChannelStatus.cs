namespace Garlario.At.Communication {

    /// <summary>
    /// Besides the two steady states, the pending values cover the gap between a start or stop
    /// request and its completion.
    /// </summary>
    public enum ChannelStatus {
        NotWatching,
        Watching,
        StopPending,
        StartPending,
        // The names the state channel manager uses for the same values.
        Detached = NotWatching,
        Connected = Watching,
        Connecting = StopPending,
        Promote = StartPending
    }
}
