using System.Collections.Generic;

namespace Tormera.Communications.Registry
{
    /// <summary>
    /// The caller's channels by name, which the initializers read and fill.
    /// </summary>
    public interface ICommChannelData : IEnumerable<KeyValuePair<string, IChannel>>
    {
        void Add(string name, IChannel channel);
    }
}
