using Tormera.Common;

namespace Tormera.Communications
{
    /// <summary>
    /// Settings of a channel; ToString gives what Parse reads.
    /// </summary>
    public interface IChannelSettings : ISettingsObject
    {
        string Description { get; }
        IChannelSettings Parse(string settings);
    }
}
