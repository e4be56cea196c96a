using System.IO;

namespace Tormera.Communications
{
    /// <summary>
    /// Provides the basic functionality for modem communication using AT commands
    /// Provides the status of modem communication
    /// </summary>
    public interface IModemSend
    {
        /// <summary>
        /// Intilalizes the modem.
        /// </summary>
        /// <param name="initString">The AT command string.</param>
        /// <returns>True if the operation succeeds, false otherwise.</returns>
        bool InitializeModem(string initString);

        /// <summary>
        /// Dials a number.
        /// </summary>
        /// <param name="phoneNumber">The number to dial.</param>
        /// <returns>True if the operation succeeds, false otherwise.</returns>
        bool DialNumber(string phoneNumber);

        /// <summary>
        /// Answers a call.
        /// </summary>
        /// <returns>True if the operation succeeds, false otherwise.</returns>
        bool AnswerCall();

        /// <summary>
        /// Puts the modem into command mode.
        /// </summary>
        /// <returns>True if the operation succeeds, false otherwise.</returns>
        bool SendCommandMode();

        /// <summary>
        /// Sends a hang up command to the modem.
        /// </summary>
        /// <returns>True if the operation succeeds, false otherwise.</returns>
        bool HangUp();

        /// <summary>
        /// Indicates a stream that is connected to the modem such that bytes written to the stream (which cannot be
        /// read directly) are transferred to the modem.
        /// </summary>
        Stream OutputStream { get; set; }

        /// <summary>
        /// Sends a message to a modem device.
        /// </summary>
        /// <param name="data">The array of bytes to send.</param>
        /// <returns>True if the operation succeeds, false otherwise.</returns>
        bool SendMessage(byte[] data);
    }
}
