/*
 * Drives a serial port through the channel base. InternalOpen builds the port from the current
 * RS232ChannelSettings and opens it, InternalClose releases it, and in between Input and Output
 * hand out the same base stream. The settings object is held by reference, so edits to it take
 * effect at the next open; ModemChannel relies on this by passing in ModemStream's BasePort.
 */
using System;
using System.IO;
using System.IO.Ports;
using log4net;

namespace Tormera.Communications
{
    /// <summary>
    /// Channel on a serial port COMn.
    /// </summary>
    public class RS232Channel : StreamChannelBase, IDisposable
    {
        private readonly ILog _logger = LogManager.GetLogger(typeof(RS232Channel));
        private RS232ChannelSettings _settings;
        /// <summary>
        /// This is null while the channel is closed, and Input and Output return null then, so
        /// callers must open before touching the streams.
        /// </summary>
        private UsbSafeSerialPort _port;

        public RS232Channel() : this(new RS232ChannelSettings())
        {
        }

        public RS232Channel(RS232ChannelSettings settings)
        {
            _settings = settings;
        }

        public override IChannelSettings Settings
        {
            get { return _settings; }
            set
            {
                // Null or any other settings type is refused, which keeps _settings an
                // RS232ChannelSettings.
                if (!(value is RS232ChannelSettings))
                {
                    throw new ArgumentException("Incorrect type of settings object for serial channel.");
                }
                _settings = (RS232ChannelSettings)value;
            }
        }

        /// <summary>
        /// The settings reach the port at the next open.
        /// </summary>
        public override bool RefreshSettings()
        {
            return true;
        }

        /// <summary>
        /// Opens COM&lt;Port&gt;; a port that does not exist or is in use throws
        /// <see cref="PortNotPresentOrInUseException"/>.
        /// </summary>
        protected override bool InternalOpen(string connectionData)
        {
            // Parity is matched by name, so a DataParity name that has no match makes Enum.Parse
            // throw ArgumentException here, before the try below.
            var port = new UsbSafeSerialPort
            {
                PortName = "COM" + _settings.Port,
                BaudRate = (int)_settings.BaudRate,
                DataBits = (int)_settings.DataBits,
                Parity = (Parity)Enum.Parse(typeof(Parity), _settings.Parity.ToString()),
                StopBits = (StopBits)(int)_settings.StopBits
            };
            try
            {
                port.Open();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is InvalidOperationException)
            {
                // The port is disposed before the throw, so a failed open keeps no handle and
                // leaves _port as it was.
                port.Dispose();
                throw new PortNotPresentOrInUseException(port.PortName + " does not exist or is in use.", e);
            }
            _port = port;
            return true;
        }

        /// <summary>
        /// Succeeds when no port is open.
        /// </summary>
        protected override bool InternalClose()
        {
            var port = _port;
            // Clearing the field first makes a second close do nothing and turns the streams to
            // null at once.
            _port = null;
            if (port != null)
            {
                _logger.DebugFormat("Closing {0}.", port.PortName);
                port.Close();
                port.Dispose();
            }
            return true;
        }

        public override Stream Input
        {
            get { return _port == null ? null : _port.BaseStream; }
        }

        public override Stream Output
        {
            get { return _port == null ? null : _port.BaseStream; }
        }

        public void Dispose()
        {
            if (_port != null) _port.Dispose();
        }
    }
}
