namespace Tormera.Communications
{
    /// <summary>
    /// The connection states a channel passes through.
    /// </summary>
    public enum ChannelState
    {
        Closed,
        Opening,
        Connecting,
        Open,
        Closing,
        Faulted,
        Error
    }
}
