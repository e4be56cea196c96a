using System;

namespace Tormera.Communications
{
    /// <summary>
    /// The kinds of port that are found.
    /// </summary>
    public enum ConnectionType
    {
        SerialCom,
        Modem
    }

    /// <summary>
    /// A port that was found: the channel type for it and that channel's settings.
    /// </summary>
    public class PortInfo
    {
        public PortInfo(Type channelType, string settings, bool inUse)
        {
            ChannelType = channelType;
            Settings = settings;
            InUse = inUse;
        }

        public Type ChannelType { get; private set; }
        public string Settings { get; private set; }
        public bool InUse { get; private set; }
        public ConnectionType PortType { get; set; }
    }
}
