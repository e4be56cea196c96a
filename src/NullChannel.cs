/*
 * Gives a channel with nothing behind it. NullChannel reports success on open and close whatever
 * the connection data, and both of its streams are Stream.Null. NullChannelSettings holds no
 * values, so whatever is saved and parsed through a NullChannel round-trips to nothing.
 */
using System.IO;
using Tormera.Communications.Properties;

namespace Tormera.Communications
{
    /// <summary>
    /// A channel that opens and closes at once, reads nothing and discards what is written.
    /// </summary>
    public class NullChannel : StreamChannelBase
    {
        private IChannelSettings _settings = new NullChannelSettings();

        public NullChannel()
        {
            Name = Resources.NullChannelName;
        }

        public override IChannelSettings Settings
        {
            get { return _settings; }
            // Any value is accepted, null included; RS232Channel, by contrast, checks the type.
            set { _settings = value; }
        }

        public override bool RefreshSettings()
        {
            return true;
        }

        protected override bool InternalOpen(string connectionData)
        {
            return true;
        }

        protected override bool InternalClose()
        {
            return true;
        }

        public override Stream Input
        {
            get { return Stream.Null; }
        }

        public override Stream Output
        {
            get { return Stream.Null; }
        }
    }

    /// <summary>
    /// Settings that keep nothing.
    /// </summary>
    public class NullChannelSettings : IChannelSettings
    {
        public string Description
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The input is ignored and this same instance comes back. Together with the empty
        /// ToString, this means a round trip through SettingsAsString keeps nothing.
        /// </summary>
        public IChannelSettings Parse(string settings)
        {
            return this;
        }

        public bool CopySettingsFrom(object source)
        {
            return true;
        }

        public bool CopySettingsTo(object destination)
        {
            return true;
        }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
