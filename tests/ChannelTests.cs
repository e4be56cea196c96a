/*
 * Tests for three channels. A TCP channel is opened from a connection string against a loopback
 * listener, exchanges a message and closes, twice over. The same channel opened on a port with no
 * listener must fail. A null channel accepts writes and reads nothing. Each channel is driven
 * through Open, Output, Input and Close, and its ConnectionStateChanged and OnStatusUpdate events
 * are recorded so their order can be asserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class ChannelTests
    {
        [Fact]
        public async Task TcpChannelWritesAndReadsThroughTheHostAndPortOfTheConnectionData()
        {
            // Port 0 lets the operating system pick a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The server accepts exactly two clients, one after another, to match the two
            // open/close cycles below. Each answer is "re:" plus the 4 request bytes, so 7 bytes
            // in all. Disposing the client then ends that connection.
            var server = Task.Run(() =>
            {
                for (var i = 0; i < 2; i++)
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var request = new byte[4];
                        stream.Read(request, 0, 4);
                        stream.Write(Encoding.ASCII.GetBytes("re:"), 0, 3);
                        stream.Write(request, 0, 4);
                    }
                }
            });

            var channel = new TcpChannel();
            var states = new List<ChannelState>();
            var statuses = new List<string>();
            channel.ConnectionStateChanged += (s, e) => states.Add(e.Value);
            channel.OnStatusUpdate += (s, e) => statuses.Add(e.Status);

            // A second open after a close gets a fresh client.
            foreach (var message in new[] { "ping", "pong" })
            {
                // The connection string is a list of Key:Value pairs separated by ';'.
                Assert.True(channel.Open("Host:127.0.0.1;Port:" + port));
                Assert.Equal(ChannelState.Open, channel.ConnectionState);
                channel.Output.Write(Encoding.ASCII.GetBytes(message), 0, 4);
                // ReadAll is used because a single Read may return only part of the 7 bytes, for
                // example "re:" before "ping".
                Assert.Equal("re:" + message, ReadAll(channel.Input, 7));
                Assert.True(channel.Close());
                Assert.Equal(ChannelState.Closed, channel.ConnectionState);
                // Close drops the input stream, so Input is null until the next Open.
                Assert.Null(channel.Input);
            }
            // Awaiting the server makes sure both accepts have finished before the listener is
            // stopped.
            await server;
            listener.Stop();

            // Only the first five recorded states are compared, which covers the first open/close
            // cycle.
            Assert.Equal(new[] { ChannelState.Opening, ChannelState.Connecting, ChannelState.Open, ChannelState.Closing, ChannelState.Closed }, states.GetRange(0, 5).ToArray());
            // There are four status texts against five states. None of the texts matches the
            // Connecting state.
            Assert.Equal(new[] { "Opening connection.", "Connected", "Closing connection.", "Connection closed." }, statuses.GetRange(0, 4).ToArray());
        }

        [Fact]
        public void TcpChannelOpenedOnTheSettingsPortThatNobodyListensOnFails()
        {
            var channel = new TcpChannel();
            ((TcpChannelSettings)channel.Settings).Port = FreePort.Next();

            Assert.False(channel.Open());
            // A failed Open leaves a nonzero LastErrorCode, the Faulted state and a fixed status
            // text.
            Assert.NotEqual(0, channel.LastErrorCode);
            Assert.Equal(ChannelState.Faulted, channel.ConnectionState);
            Assert.Equal("Unable to open connection", channel.StatusText);
        }

        [Fact]
        public void NullChannelOpensReadsNothingAndCloses()
        {
            var channel = new NullChannel();

            Assert.Equal("Null", channel.Name);
            Assert.True(channel.Open());
            // The null channel accepts the three bytes, and its input then returns 0, the
            // end-of-stream result.
            channel.Output.Write(new byte[] { 1, 2, 3 }, 0, 3);
            Assert.Equal(0, channel.Input.Read(new byte[3], 0, 3));
            Assert.True(channel.Close());
            Assert.Equal(ChannelState.Closed, channel.ConnectionState);
        }

        /// <summary>
        /// Reads until count bytes have arrived or Read returns 0, so the string can be shorter
        /// than count when the peer closes early. For example, reads of 3 and then 4 bytes fill the
        /// 7-byte answer above.
        /// </summary>
        internal static string ReadAll(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0) break;
                read += n;
            }
            return Encoding.ASCII.GetString(buffer, 0, read);
        }
    }
}
