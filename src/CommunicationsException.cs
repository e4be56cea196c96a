/*
 * Exception type for communication failures. It offers the standard constructors, and the
 * protected serialization constructor together with [Serializable] lets instances be serialized.
 */
namespace Tormera.Communications
{
	using System;
	using System.Runtime.Serialization;

    /// <summary>
	/// General communications exceptions.
	/// </summary>
	[Serializable]
	public class CommunicationsException : Exception
	{
		public CommunicationsException()
		{}
		public CommunicationsException(string message):base(message)
		{}
		public CommunicationsException(string message, Exception innerException):base(message, innerException)
		{}
		protected CommunicationsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{}
	}
}
