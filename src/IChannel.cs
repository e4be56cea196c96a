using System;

namespace Tormera.Communications
{
    /// <summary>
    /// A named communication channel with its settings and connection state.
    /// </summary>
    public interface IChannel
    {
        string Name { get; set; }
        IChannelSettings Settings { get; set; }
        /// <summary>
        /// The settings in the form IChannelSettings.Parse reads.
        /// </summary>
        string SettingsAsString { get; set; }
        bool RefreshSettings();
        ChannelState ConnectionState { get; set; }
        string StatusText { get; }
        string LastStatusText { get; }
        DateTime LastUpdate { get; set; }
        bool Open(string connectionData);
        bool Open();
        bool Close();
    }
}
