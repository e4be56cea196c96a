using System;

namespace Tormera.Communications
{
    /// <summary>
    /// Defines the service necessary to enumerate existing serial ports and listen
    /// for changes in the ports.
    /// </summary>
    public interface ISerialPortService
    {
        /// <summary>
        /// Raised when serial ports are added or removed.
        /// </summary>
        event EventHandler<PortsChangedEventArgs> PortsChanged;

        string[] GetAvailableSerialPorts();
        /// <summary>
        /// Releases whatever the service holds for watching port changes.
        /// </summary>
        void CleanUp();
    }
}
