// Stand-in for Tormera.Protocol (the maker's shared library, not served): the listener exception
// and the communications dump setting.
using System;
using System.Runtime.Serialization;

namespace Tormera.Protocol.Exceptions
{
    [Serializable]
    public class ProtocolListenerException : Exception
    {
        public ProtocolListenerException()
        {
        }

        public ProtocolListenerException(string message) : base(message)
        {
        }

        public ProtocolListenerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ProtocolListenerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Tormera.Protocol.Properties
{
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool VerboseCommunicationsDump
        {
            get { return (bool)this["VerboseCommunicationsDump"]; }
        }
    }
}
