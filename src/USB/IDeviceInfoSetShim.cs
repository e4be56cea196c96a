/*
 * Maps either a device interface, or a class GUID together with a vendor and product string, to an
 * integer serial port.
 */
using System;

namespace Tormera.Communications.USB
{
    public interface IDeviceInfoSetShim
    {
        int GetSerialPortForDevice(DeviceInterfaceShim args);
        int GetSerialPortForFirstAttachedDevice(Guid deviceClassGuid, string vendorAndProduct);
    }
}
