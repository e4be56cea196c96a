namespace Tormera.Communications.Registry
{
    /// <summary>
    /// Adds the default channels that the caller's collection lacks.
    /// </summary>
    public interface IFirstTimeChannelInitializer
    {
        void InitializeChannels(ICommChannelData data);
    }
}
