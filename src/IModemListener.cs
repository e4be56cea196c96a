using System;
using System.Linq;
using System.IO;
using Tormera.Protocol.Exceptions;
using Tormera.Common;

namespace Tormera.Communications
{
    public interface IModemListener
    {
        /// <summary>
        /// Raised when the listener recognizes a modem response.
        /// </summary>
        event EventHandler<ModemResponseEventArgs> OnModemResponse;

        /// <summary>
        /// Declares a character array that indicates the bytes that separate frames.  Used by the ProcessData
        /// event.  Not used by any other aspect of the listener.
        /// </summary>
        char[] FrameBytes { get; set; }

        /// <summary>
        /// Indicates a stream from which bytes can be read that are destined to be send to the modem.
        /// </summary>
        Stream InputData { get; set; }

        /// <summary>
        /// Indicates whether or not the listener is currently either collecting data or bytes from the InputData stream.
        /// </summary>
        bool IsListening { get; }

        /// <summary>
        /// Checks the data input stream for any available data.
        /// </summary>
        [Obsolete("Should not be used")]
        void CheckData();

        /// <summary>
        /// Clears the internal response buffer.  This is needed because of accumulation of some data
        /// before the OK prompt is sent, which you wouldn't want in the response data.
        /// </summary>
        void ClearBuffer();

        /// <summary>
        /// Returns the bytes that were not part of the response to a modem command.
        /// </summary>
        event EventHandler<EventArgs<byte[]>> UnprocessedData;

        /// <summary>
        /// Starts the listener.
        /// </summary>
        void Start(object userLockObject);

        /// <summary>
        /// Stops the listener.
        /// </summary>
        void Stop(object userLockObject);

        /// <summary>
        /// Listener failures come through this event, since they are raised on the listener's own
        /// reading rather than returned to a caller.
        /// </summary>
        event EventHandler<EventArgs<ProtocolListenerException>> ExceptionEvent;
    }
}
