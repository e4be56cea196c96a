/*
 * Combines IChannel and IConnectable with separate read-only Input and Output stream properties.
 */
using Tormera.Common;
using System.IO;

namespace Tormera.Communications
{
    public interface IStreamBasedChannel : IChannel, IConnectable
    {
        Stream Input { get; }
        Stream Output { get; }
    }
}
