/*
 * Tracks whether one USB device, identified by vendor and product ID, is attached and which COM
 * port it uses. The constructor registers for device-interface notifications and then scans the
 * devices already present. After that, arrival and removal events filtered by the ID string update
 * the port and the Present flag. PresentChanged fires only when Present actually flips, and
 * GetChannel turns the current state into either a serial channel or a null channel.
 */
using System;
using System.Globalization;
using DeviceManagement;
using log4net;
using Tormera.Common;

namespace Tormera.Communications.USB
{
	public abstract class UsbSerialPortNotifier : IUsbSerialPortNotifier
	{
	    readonly DeviceNotificationHandler _notifier;
		readonly IDeviceInfoSetShim _deviceInfo;
		readonly DeviceManagement.DeviceNotification _deviceNotification;
	    readonly string _productName;
	    readonly string _detectionString;
	    readonly ILog _logger = LogManager.GetLogger(typeof (UsbSerialPortNotifier));

	    /// <summary>
	    /// When the device info shim or the notification handler is null, the default
	    /// implementation is created here.
	    /// </summary>
	    protected UsbSerialPortNotifier(int vendorId = 0x483,
									 int productId = 0x5740,
                                     string productName = "",
									 IDeviceInfoSetShim deviceInfo = null,
									 DeviceNotificationHandler notifier = null)
		{
			_deviceInfo = deviceInfo ?? new DeviceInfoSetShim();
            _notifier = notifier ?? new DeviceNotificationHandler();
			_productName = productName;
			// Device interface names are matched against this segment; with vendor 0x483 and
			// product 0x5740 it is "USB#VID_0483&PID_5740#", using four uppercase hex digits for
			// each ID.
			_detectionString = string.Format(CultureInfo.InvariantCulture, "USB#VID_{0:X4}&PID_{1:X4}#", vendorId, productId);

            _deviceNotification = new DeviceNotification
                                      {
                                          NotificationHandler = _notifier
                                      };
            _deviceNotification.Register(DeviceType.DeviceInterface);

			_notifier.DeviceArrival += HandleArrivalNotification;
			_notifier.DeviceRemoveComplete += HandleRemovalNotification;
			
			string vendorAndProduct = string.Format(CultureInfo.InvariantCulture, "VID_{0:X4}&PID_{1:X4}", vendorId, productId);
			// The first present device of this class GUID whose path contains the VID/PID pair
			// supplies the port; a result of 0 means no device was found or no port could be read,
			// and Present then stays false.
			int port = _deviceInfo.GetSerialPortForFirstAttachedDevice(new Guid("4D36E978-E325-11CE-BFC1-08002BE10318"), vendorAndProduct);
			if (port > 0)
			{
				SerialPort = port;
				UpdatePresent(true);
			}
		}

        ~UsbSerialPortNotifier()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;

        /// <summary>
        /// Only managed disposal releases the handler and the notification registration; the
        /// finalizer path only marks the object as disposed.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
                if (_notifier != null)
                    _notifier.Dispose();
                _deviceNotification.Dispose();
            }
            _disposed = true;
        }

        public virtual event EventHandler PresentChanged;

		public bool Present { get; private set; }

		public int SerialPort { get; private set; }

        public IStreamBasedChannel GetChannel()
        {
            // An absent device yields a NullChannel instead of a serial channel.
            if (!Present)
                return new NullChannel();

            return new RS232Channel(new RS232ChannelSettings
                {
                    Port = Convert.ToInt16(SerialPort)
                });
        }

		void HandleArrivalNotification(object sender, DeviceNotificationEventArgs e)
		{
			// Only interface notifications are handled; other notification kinds are ignored.
			if (e.IsInterface())
				HandleArrivalNotification(new DeviceInterfaceShim(e.GetInterface()));
		}

		internal void HandleArrivalNotification(DeviceInterfaceShim args)
		{
			_logger.DebugFormat("USB device Arrived. Identifier: {0}", args.Name);

			if (DeviceMatchesMonitoredProduct(args))
			{
				_logger.DebugFormat("Monitored device detected with USB identifier: {0}", args.Name);

				// The port is looked up again on every matching arrival; a device with no findable
				// name gives 0, which, as at construction, does not count as present.
				SerialPort = _deviceInfo.GetSerialPortForDevice(args);

				_logger.DebugFormat("Serial port associated with this device: {0}", SerialPort);

				UpdatePresent(SerialPort > 0);
			}
		}

		void HandleRemovalNotification(object sender, DeviceNotificationEventArgs e)
		{
            if (e.IsInterface())
                HandleRemovalNotification(new DeviceInterfaceShim(e.GetInterface()));
		}

		internal void HandleRemovalNotification(DeviceInterfaceShim args)
		{
			_logger.DebugFormat("USB device Removed. Identifier: {0}", args.Name);

			// Removing a device that does not match leaves Present unchanged, and SerialPort keeps
			// its last value after a removal.
			if (DeviceMatchesMonitoredProduct(args))
			{
				_logger.DebugFormat("Monitored device removed with USB identifier: {0}", args.Name);
				UpdatePresent(false);
			}
		}

		void UpdatePresent(bool newValue)
		{
			// Because the value is compared first, repeated arrivals of the same device on the
			// same port raise no second event.
			if (Present != newValue)
			{
				_logger.DebugFormat("Monitored device {0} presence flag set to {1}", _productName, newValue);
				Present = newValue;
				PresentChanged.Raise(this, EventArgs.Empty);
			}
		}

		bool DeviceMatchesMonitoredProduct(DeviceInterfaceShim args)
		{
			// Uses a plain case-sensitive substring test of the interface name against the VID/PID
			// segment.
			return args.Name.Contains(_detectionString);
		}
	}
}
