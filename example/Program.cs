// The README's example: lists the default channels; given a channel name and connection data,
// opens that channel, sends the next argument (a stream channel) or fetches it as a URL (an HTTP
// channel), and closes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Tormera.Common;
using Tormera.Communications;
using Tormera.Communications.Registry;

namespace Example
{
    /// <summary>
    /// Dictionary supplies both the Add(string, IChannel) method and the enumeration that
    /// ICommChannelData asks for; adding a name that is already present throws ArgumentException.
    /// </summary>
    internal class ChannelData : Dictionary<string, IChannel>, ICommChannelData { }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            ObjectFactory.Container.Configure(c => c.AddRegistry<CommStreamsRegistry>());
            var channels = new ChannelData();
            // All initializers fill the one collection in turn, each adding only the defaults that
            // are still missing.
            foreach (var initializer in ObjectFactory.Container.GetAllInstances<IFirstTimeChannelInitializer>())
            {
                initializer.InitializeChannels(channels);
            }
            foreach (var channel in channels.Values)
            {
                Console.WriteLine("{0}\t{1}\t{2}", channel.Name, channel.GetType().Name, channel.Settings.Description);
            }
            // With fewer than two arguments the program only lists the channels; args[0] is a name
            // from the first printed column, and args[1] is the connection data.
            if (args.Length < 2) return 0;

            // An unknown name throws KeyNotFoundException, and the casts below require the channel
            // to implement IStatusProvider and IConnectable.
            var chosen = channels[args[0]];
            ((IStatusProvider)chosen).OnStatusUpdate += (s, e) => Console.WriteLine("status: " + e.Status);
            ((IConnectable)chosen).ConnectionStateChanged += (s, e) => Console.WriteLine("state: " + e.Value);
            try
            {
                // When Open returns false the program exits with 1, yet the finally block still
                // calls Close.
                if (!chosen.Open(args[1])) return 1;
                // A channel that is both stream-based and HTTP takes the stream branch.
                if (args.Length > 2 && chosen is IStreamBasedChannel)
                {
                    Exchange((IStreamBasedChannel)chosen, args[2]);
                }
                else if (args.Length > 2 && chosen is IHttpTransfer)
                {
                    var response = ((IHttpTransfer)chosen).RetrieveUrlByHttp(args[2]);
                    Console.WriteLine("response: {0}\n{1}", response.Response, response.Data);
                }
            }
            finally
            {
                chosen.Close();
            }
            return 0;
        }

        private static void Exchange(IStreamBasedChannel channel, string text)
        {
            // Only one Read of at most 4096 bytes is made, so a longer or split reply prints only
            // its first part; on a NullChannel the Read returns 0 and an empty reply is printed.
            var bytes = Encoding.UTF8.GetBytes(text);
            channel.Output.Write(bytes, 0, bytes.Length);
            var input = channel.Input;
            if (input.CanTimeout) input.ReadTimeout = 1000;
            var buffer = new byte[4096];
            try
            {
                var read = input.Read(buffer, 0, buffer.Length);
                Console.WriteLine("received: " + Encoding.UTF8.GetString(buffer, 0, read));
            }
            catch (IOException)
            {
                Console.WriteLine("nothing came back within a second");
            }
        }
    }
}
