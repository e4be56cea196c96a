/*
 * Holds a device interface together with its name; Name stays null when no interface is given, and
 * code in the same assembly can set it directly.
 */
namespace Tormera.Communications.USB
{
	public class DeviceInterfaceShim
	{
        public DeviceInterfaceShim(DeviceManagement.DeviceInterface device = null)
        {
            DeviceInterface = device;

            if (device != null)
            {
                Name = device.Name;
            }
        }

        public string Name { get; internal set; }
        internal DeviceManagement.DeviceInterface DeviceInterface { get; private set; }
	}
}
