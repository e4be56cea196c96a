using System.IO;

namespace Tormera.Communications
{
    /// <summary>
    /// Base class for channels that are read through Input and written through Output.
    /// </summary>
    public abstract class StreamChannelBase : ChannelBase, IStreamBasedChannel
    {
        public abstract Stream Input { get; }
        public abstract Stream Output { get; }
    }
}
