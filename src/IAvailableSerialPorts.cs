/*
 * Exposes the serial ports as a map from a name string to a 16-bit integer.
 */
using System;
using System.Collections.Generic;

namespace Tormera.Communications
{
    public interface IAvailableSerialPorts
    {
        Dictionary<String, Int16> SerialPortList { get; }
    }
}
