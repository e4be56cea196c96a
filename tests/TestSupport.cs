/*
 * Shared helpers for the tests: a concrete channel collection for the initializers, a temporary
 * phonebook folder published through an environment variable, a way to pick an unused loopback TCP
 * port, and a small HTTP server on such a port. The server hands each request to the given handler
 * on a background thread and closes the response afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tormera.Communications.Registry;

namespace Tormera.Communications.Tests
{
    /// <summary>
    /// The caller's channel collection, as a host would hand it to the initializers.
    /// </summary>
    internal class ChannelData : Dictionary<string, IChannel>, ICommChannelData { }

    /// <summary>
    /// A temporary folder of phonebook entries that the Netdial stand-in lists.
    /// </summary>
    internal static class TestPhonebook
    {
        public static readonly string[] Entries = { "office", "plant" };

        public static void Use()
        {
            // The folder name is fixed, so repeated calls reuse it; CreateDirectory tolerates an
            // existing folder, and WriteAllText overwrites the empty entry files.
            var folder = Path.Combine(Path.GetTempPath(), "commstreams-phonebook");
            Directory.CreateDirectory(folder);
            foreach (var entry in Entries) File.WriteAllText(Path.Combine(folder, entry), "");
            // The variable is set for the whole process, so any code that reads it afterwards
            // finds this folder.
            Environment.SetEnvironmentVariable("NETDIAL_PHONEBOOK", folder);
        }
    }

    internal static class FreePort
    {
        public static int Next()
        {
            // Port 0 lets the operating system choose a free port, which LocalEndpoint reports
            // once the listener has started.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping releases the port so the caller can bind it.
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers each request with the handler.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public LocalHttpServer(Action<HttpListenerContext> handler)
        {
            // HttpListener prefixes must end with a slash.
            Url = "http://127.0.0.1:" + FreePort.Next() + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext blocks until a request arrives; once Dispose closes the listener
                    // it throws, and the thread returns.
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    handler(context);
                    // The response is closed only after the handler has written to it, which sends
                    // the reply and ends the request.
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
