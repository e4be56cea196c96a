using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using log4net;

namespace Tormera.Communications
{
    /// <summary>
    /// Talks AT commands to a modem on a serial port.
    /// </summary>
    public class ModemStream
    {
        private static readonly Dictionary<string, ModemResponse> ResultCodes = new Dictionary<string, ModemResponse>
        {
            { "OK", ModemResponse.Ok },
            { "CONNECT", ModemResponse.Connect },
            { "RING", ModemResponse.Ring },
            { "NO CARRIER", ModemResponse.NoCarrier },
            { "ERROR", ModemResponse.Error },
            { "NO DIALTONE", ModemResponse.NoDialTone },
            { "BUSY", ModemResponse.Busy },
            { "NO ANSWER", ModemResponse.NoAnswer }
        };

        private readonly ILog _logger = LogManager.GetLogger(typeof(ModemStream));

        public ModemStream()
        {
            BasePort = new RS232ChannelSettings();
            ModemResponseTimeout = 60000;
        }

        /// <summary>
        /// The serial port the modem is on.
        /// </summary>
        public RS232ChannelSettings BasePort { get; private set; }

        /// <summary>
        /// How long to wait for a result code, in milliseconds.
        /// </summary>
        public int ModemResponseTimeout { get; set; }

        /// <summary>
        /// True when the modem on BasePort answers AT with OK within the timeout; the port is
        /// always closed again.
        /// </summary>
        public bool PingModem()
        {
            using (var channel = new RS232Channel(BasePort))
            {
                try
                {
                    return channel.Open() && SendCommand(channel, "AT") == ModemResponse.Ok;
                }
                catch (CommunicationsException e)
                {
                    _logger.Debug("No modem: the port cannot be opened.", e);
                    return false;
                }
                finally
                {
                    channel.Close();
                }
            }
        }

        /// <summary>
        /// Sends the command and reads up to the first result code, Unknown when none comes within
        /// the timeout.
        /// </summary>
        internal ModemResponse SendCommand(IStreamBasedChannel channel, string command)
        {
            var bytes = Encoding.ASCII.GetBytes(command + "\r");
            channel.Output.Write(bytes, 0, bytes.Length);

            var input = channel.Input;
            if (input.CanTimeout) input.ReadTimeout = ModemResponseTimeout;
            var received = new StringBuilder();
            var buffer = new byte[256];
            var deadline = DateTime.UtcNow.AddMilliseconds(ModemResponseTimeout);
            while (DateTime.UtcNow < deadline)
            {
                int read;
                try
                {
                    read = input.Read(buffer, 0, buffer.Length);
                }
                catch (Exception e) when (e is TimeoutException || e is IOException)
                {
                    break;
                }
                received.Append(Encoding.ASCII.GetString(buffer, 0, read));
                foreach (var line in received.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    foreach (var code in ResultCodes.Where(c => line.StartsWith(c.Key, StringComparison.Ordinal)))
                    {
                        _logger.DebugFormat("{0} answered {1}", command, line);
                        return code.Value;
                    }
                }
            }
            _logger.DebugFormat("No result code for {0} within {1} ms", command, ModemResponseTimeout);
            return ModemResponse.Unknown;
        }
    }
}
