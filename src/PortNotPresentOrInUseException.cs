namespace Tormera.Communications
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A serial port that does not exist or is in use.
    /// </summary>
    [Serializable]
    public class PortNotPresentOrInUseException : CommunicationsException
    {
        public PortNotPresentOrInUseException()
        {}
        public PortNotPresentOrInUseException(string message):base(message)
        {}
        public PortNotPresentOrInUseException(string message, Exception innerException):base(message, innerException)
        {}
        protected PortNotPresentOrInUseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
}
