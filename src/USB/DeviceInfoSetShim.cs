/*
 * Maps USB devices to COM port numbers by reading a device's friendly name and taking the number
 * in a trailing "(COMn)". One path starts from a device interface given by a notification and
 * finds the device that owns an interface with that path. The other path scans the present USB
 * devices for the first one with a given class GUID whose device path contains a vendor/product
 * string. Both paths return 0 when no device, name or port number is found.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;
using DeviceManagement;

namespace Tormera.Communications.USB
{
	internal class DeviceInfoSetShim : IDeviceInfoSetShim
	{
		private readonly ILog _logger = LogManager.GetLogger(typeof(DeviceInfoSetShim));

		public int GetSerialPortForDevice(DeviceInterfaceShim args)
		{
			string name = GetFriendlyName(args.DeviceInterface);
			return GetSerialPortFromName(name);
		}

		private static int GetSerialPortFromName(string name)
		{
			// For "USB Serial Device (COM7)", group 1 is "7" and the result is 7; a null name, or
			// one without this pattern, gives an empty group that fails to parse and returns 0.
			string regExpStr = Regex.Match(name ?? string.Empty, @".*\(COM(\d+)\)").Groups[1].ToString();
			int port;
			return int.TryParse(regExpStr, out port) ? port : 0;
		}

		public int GetSerialPortForFirstAttachedDevice(Guid deviceClassGuid, string vendorAndProduct)
		{
            _logger.Debug($"Scanning attached USB devices.");

            using (var set = DeviceInfoSet.GetPresent(new DeviceInterface(DeviceInterfacesClasses.GUID_DEVINTERFACE_USB_DEVICE)))
            {
				// The path test ignores case because both sides are lowercased, and only the first
				// matching device is used.
				var device = set.GetDevices()
					.FirstOrDefault(p => (p.ClassGuid.Equals(deviceClassGuid) 
										  && set.GetDeviceInterfaceData(p)
										        .Any(i => i.DevicePath.ToLowerInvariant().Contains(vendorAndProduct.ToLowerInvariant())
													  )
										  )
					);
				if (device == null)
				{
					_logger.DebugFormat("No device found with ClassGuid matching {0} and DevicePath containing {1}",
										deviceClassGuid, vendorAndProduct);
					return 0;
				}
				
				string friendlyName = string.Empty;
	            // Reading the friendly name can throw EntryPointNotFoundException; catching it
	            // lets the method log and return 0 from the empty name instead of failing.
	            try
	            {
					friendlyName = device.FriendlyName;
	            }
	            catch (EntryPointNotFoundException)
	            {
                    _logger.Debug("Friendly name not supported. Cannot determine serial port this device is attached to.");
	            }

                _logger.DebugFormat("First device with ClassGuid matching {0} found. Friendly name: {1}", deviceClassGuid, friendlyName);
                return GetSerialPortFromName(friendlyName); 
			}
		}

		private static string GetFriendlyName(DeviceInterface deviceInterface)
		{
			using (var set = DeviceInfoSet.GetPresent(deviceInterface))
			{
				foreach (DeviceInfo device in set.GetDevices())
				{
					if (set.HasInterface())
					{
						var data = set.GetDeviceInterfaceData(device);
						// The path comparison ignores case, and the first device owning an
						// interface with this exact path supplies the name.
						var iface = data.Where(x => string.Equals(x.DevicePath, deviceInterface.Name, StringComparison.OrdinalIgnoreCase)).SingleOrDefault();
						if (iface != null)
						{
							return device.FriendlyName;
						}
					}
				}
			}

			return null;
		}
	}
}
