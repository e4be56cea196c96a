/*
 * Tests for a fixed-capacity circular byte stream: a write that wraps past the end, writes refused
 * when they exceed the free space or the whole capacity, and Flush, SetLength and Seek. The
 * assembly attribute turns off xUnit's parallel running for the whole test assembly, so test
 * classes run one after another.
 */
using System;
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
            // After 6 bytes are written and 4 are read, 2 bytes (5, 6) stay buffered and 6 places
            // are free.
            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6);
            Assert.Equal(4, stream.Read(new byte[4], 0, 4));

            // The 5 new bytes fit in the 6 free places. Writing starts after byte 6, so 2 of them
            // fill the end of the 8-byte buffer and 3 wrap to the start.
            stream.Write(new byte[] { 7, 8, 9, 10, 11 }, 0, 5);
            var read = new byte[10];
            // Asking for 10 bytes returns only the 7 that are buffered: the 2 left over and the 5
            // new ones.
            Assert.Equal(7, stream.Read(read, 0, 10));
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11 }, read.Take(7).ToArray());
            Assert.Equal(0, stream.Length);
        }

        [Fact]
        public void WritePastFreeSpaceOrCapacityThrowsAndLeavesTheData()
        {
            var stream = new CircularBufferStream(4);
            // With capacity 4 and 3 bytes stored, 1 place is free.
            stream.Write(new byte[] { 1, 2, 3 }, 0, 3);

            // Two bytes exceed the 1 free place, so the write is refused rather than overwriting
            // unread data.
            var overwrite = Assert.Throws<IOException>(() => stream.Write(new byte[] { 4, 5 }, 0, 2));
            Assert.Equal(CircularBufferStreamText.OverwritePrevented, overwrite.Message);
            // Five bytes exceed the capacity of 4 itself, which gives a different message from the
            // overwrite case.
            var tooLarge = Assert.Throws<IOException>(() => stream.Write(new byte[5], 0, 5));
            Assert.Equal(CircularBufferStreamText.CapacityExceeded, tooLarge.Message);
            // One byte fills the last free place. A further byte throws.
            stream.WriteByte(4);
            Assert.Throws<IOException>(() => stream.WriteByte(5));

            var read = new byte[4];
            // The refused writes left the stored bytes untouched, and an empty stream's ReadByte
            // gives -1.
            Assert.Equal(4, stream.Read(read, 0, 4));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, read);
            Assert.Equal(-1, stream.ReadByte());
        }

        [Fact]
        public void FlushEmptiesAndSetLengthReplacesTheBuffer()
        {
            var stream = new CircularBufferStream(4);
            stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            // Flush here discards the buffered bytes instead of keeping them for reading.
            stream.Flush();
            Assert.Equal(0, stream.Length);
            Assert.Equal(0, stream.Read(new byte[3], 0, 3));

            stream.Write(new byte[] { 1, 2 }, 0, 2);
            // SetLength sets a new capacity and drops the 2 stored bytes, so Length is 0 and 6
            // bytes then fit exactly.
            stream.SetLength(6);
            Assert.Equal(6, stream.Capacity);
            Assert.Equal(0, stream.Length);
            stream.Write(new byte[6], 0, 6);
            Assert.Equal(6, stream.Length);

            Assert.Throws<ArgumentOutOfRangeException>(() => stream.SetLength(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => new CircularBufferStream(-1));
            Assert.Throws<NotSupportedException>(() => stream.Seek(0, SeekOrigin.Begin));
        }
    }
}
