using System;
using System.IO;
using log4net;
using Tormera.Common;

namespace Tormera.Communications
{
    /// <summary>
    /// Channel on a modem's serial port; "PhoneNumber:n" in the connection data dials it.
    /// </summary>
    public class ModemChannel : StreamChannelBase
    {
        private readonly ILog _logger = LogManager.GetLogger(typeof(ModemChannel));
        private readonly ModemStream _modem = new ModemStream();
        private RS232Channel _port;

        public override IChannelSettings Settings
        {
            get { return _modem.BasePort; }
            set { _modem.BasePort.CopySettingsFrom(value); }
        }

        public override bool RefreshSettings()
        {
            return true;
        }

        /// <summary>
        /// Opens the port and checks that the modem answers AT with OK; with a phone number, dials
        /// it and succeeds on CONNECT. Any other result closes the port.
        /// </summary>
        protected override bool InternalOpen(string connectionData)
        {
            SettingGroup options;
            try
            {
                options = new SettingGroup(connectionData, ':', ';');
            }
            catch (ArgumentException)
            {
                _logger.DebugFormat("Connection settings appear invalid. Value = {0}", connectionData);
                options = new SettingGroup();
            }

            _port = new RS232Channel(_modem.BasePort);
            var success = _port.Open() && _modem.SendCommand(_port, "AT") == ModemResponse.Ok
                          && (!options.ContainsKey("PhoneNumber") || _modem.SendCommand(_port, "ATD" + options["PhoneNumber"]) == ModemResponse.Connect);
            if (!success)
            {
                InternalClose();
            }
            return success;
        }

        protected override bool InternalClose()
        {
            var port = _port;
            _port = null;
            if (port != null)
            {
                port.Close();
                port.Dispose();
            }
            return true;
        }

        public override Stream Input
        {
            get { return _port == null ? null : _port.Input; }
        }

        public override Stream Output
        {
            get { return _port == null ? null : _port.Output; }
        }
    }
}
