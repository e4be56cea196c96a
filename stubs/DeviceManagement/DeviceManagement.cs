// Stand-in for the Windows device-management wrapper (namespace DeviceManagement, not served) and
// the device layer behind it, which is not rebuilt here: an in-process table of attached USB
// devices, empty at start. AttachedDevices.Plug and Unplug attach and remove a device, raising
// DeviceArrival and DeviceRemoveComplete on every registered handler.
using System;
using System.Collections.Generic;
using System.Linq;
using Tormera.Common;

namespace DeviceManagement
{
    public enum DeviceType
    {
        DeviceInterface
    }

    public static class DeviceInterfacesClasses
    {
        public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
    }

    public class DeviceInterface
    {
        public DeviceInterface(Guid interfaceClass)
        {
            InterfaceClass = interfaceClass;
        }

        public Guid InterfaceClass { get; private set; }

        /// <summary>
        /// The interface path, such as "\\?\USB#VID_0483&amp;PID_A0FD#serial#{guid}".
        /// </summary>
        public string Name { get; internal set; }
    }

    public class DeviceInterfaceData
    {
        public string DevicePath { get; internal set; }
    }

    public class DeviceInfo
    {
        public Guid ClassGuid { get; internal set; }
        public string FriendlyName { get; internal set; }
        internal DeviceInterface Interface { get; set; }
    }

    public static class AttachedDevices
    {
        private static readonly List<DeviceInfo> Devices = new List<DeviceInfo>();
        internal static readonly List<DeviceNotificationHandler> Handlers = new List<DeviceNotificationHandler>();

        /// <summary>
        /// Attaches a device with one USB device interface at that path.
        /// </summary>
        public static void Plug(string interfacePath, Guid classGuid, string friendlyName)
        {
            var device = new DeviceInfo
            {
                ClassGuid = classGuid,
                FriendlyName = friendlyName,
                Interface = new DeviceInterface(DeviceInterfacesClasses.GUID_DEVINTERFACE_USB_DEVICE) { Name = interfacePath }
            };
            lock (Devices) Devices.Add(device);
            Notify(device, (h, e) => h.OnArrival(e));
        }

        public static void Unplug(string interfacePath)
        {
            DeviceInfo device;
            lock (Devices)
            {
                device = Devices.FirstOrDefault(d => d.Interface.Name == interfacePath);
                if (device == null) return;
                Devices.Remove(device);
            }
            Notify(device, (h, e) => h.OnRemoveComplete(e));
        }

        internal static List<DeviceInfo> Present(Guid interfaceClass)
        {
            lock (Devices) return Devices.Where(d => d.Interface.InterfaceClass == interfaceClass).ToList();
        }

        private static void Notify(DeviceInfo device, Action<DeviceNotificationHandler, DeviceNotificationEventArgs> raise)
        {
            List<DeviceNotificationHandler> handlers;
            lock (Handlers) handlers = Handlers.ToList();
            foreach (var handler in handlers)
            {
                raise(handler, new DeviceNotificationEventArgs(device.Interface));
            }
        }
    }

    /// <summary>
    /// The present devices that expose an interface of one class.
    /// </summary>
    public sealed class DeviceInfoSet : IDisposable
    {
        private readonly List<DeviceInfo> _devices;

        private DeviceInfoSet(List<DeviceInfo> devices)
        {
            _devices = devices;
        }

        public static DeviceInfoSet GetPresent(DeviceInterface deviceInterface)
        {
            return new DeviceInfoSet(AttachedDevices.Present(deviceInterface.InterfaceClass));
        }

        public IEnumerable<DeviceInfo> GetDevices()
        {
            return _devices;
        }

        /// <summary>
        /// True: the set is made for a device interface class.
        /// </summary>
        public bool HasInterface()
        {
            return true;
        }

        public IEnumerable<DeviceInterfaceData> GetDeviceInterfaceData(DeviceInfo device)
        {
            return new[] { new DeviceInterfaceData { DevicePath = device.Interface.Name } };
        }

        public void Dispose()
        {
        }
    }

    public class DeviceNotificationEventArgs : EventArgs
    {
        private readonly DeviceInterface _interface;

        internal DeviceNotificationEventArgs(DeviceInterface deviceInterface)
        {
            _interface = deviceInterface;
        }

        public bool IsInterface()
        {
            return _interface != null;
        }

        public DeviceInterface GetInterface()
        {
            return _interface;
        }
    }

    public class DeviceNotificationHandler : IDisposable
    {
        public event EventHandler<DeviceNotificationEventArgs> DeviceArrival;
        public event EventHandler<DeviceNotificationEventArgs> DeviceRemoveComplete;

        internal void OnArrival(DeviceNotificationEventArgs e)
        {
            DeviceArrival.Raise(this, e);
        }

        internal void OnRemoveComplete(DeviceNotificationEventArgs e)
        {
            DeviceRemoveComplete.Raise(this, e);
        }

        public void Dispose()
        {
            lock (AttachedDevices.Handlers) AttachedDevices.Handlers.Remove(this);
        }
    }

    /// <summary>
    /// Registers a handler for device notifications until disposed.
    /// </summary>
    public sealed class DeviceNotification : IDisposable
    {
        public DeviceNotificationHandler NotificationHandler { get; set; }

        public void Register(DeviceType deviceType)
        {
            lock (AttachedDevices.Handlers) AttachedDevices.Handlers.Add(NotificationHandler);
        }

        public void Dispose()
        {
            NotificationHandler.Dispose();
        }
    }
}
