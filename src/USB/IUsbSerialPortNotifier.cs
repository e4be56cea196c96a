using System;

namespace Tormera.Communications.USB
{
    /// <summary>
    /// This interface provides components access to information about a USB to Serial converter
    /// device that is generally not otherwise available from the .Net libraries.
    /// </summary>
    public interface IUsbSerialPortNotifier : IDisposable
    {
        /// <summary>
        /// Indicates whether or not the device is currently plugged in.
        /// </summary>
        bool Present { get; }

        /// <summary>
        /// Convenience property indicating the actual comport for the device.  Equivalent to GetSerialPort().
        /// </summary>
        int SerialPort { get; }

        /// <summary>
        /// Gets the serial port in use by the device.  Can be used to create a serial port
        /// so that higher level components that aren't interested in USB devices can use it.
        /// </summary>
        /// <returns>The com port for the USB device.</returns>
        IStreamBasedChannel GetChannel();

        /// <summary>
        /// Identifies that a change was made to the "present" state of the device.
        /// </summary>
        event EventHandler PresentChanged;
    }
}
