using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tormera.Communications.Tests
{
    public class CircularBufferStreamTests
    {
        [Fact]
        public void WriteThatWrapsAroundTheEndIsReadBackWhole()
        {
            var stream = new CircularBufferStream(8);
            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6);
            Assert.Equal(4, stream.Read(new byte[4], 0, 4));

            stream.Write(new byte[] { 7, 8, 9, 10, 11 }, 0, 5);
            var read = new byte[10];
            Assert.Equal(7, stream.Read(read, 0, 10));
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11 }, read.Take(7).ToArray());
        }
    }
}
