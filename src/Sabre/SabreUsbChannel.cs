using System;
using System.IO;
using FluentNHibernate.Mapping;
using Tormera.Common;
using log4net;

namespace Tormera.Communications.Sabre
{
	/// <summary>
	/// Channel type that abstracts interaction with a USB device enumerating 
	/// a virtual serial port.
	/// </summary>
	public class SabreUsbChannel : StreamChannelBase
	{
		private readonly USB.IUsbSerialPortNotifier _notifier;
		private RS232Channel _internalChannel;

		/// <summary>
		/// TryGetInstance gives null when nothing is registered; such a channel then always fails
		/// to open.
		/// </summary>
		public SabreUsbChannel() : this(ObjectFactory.TryGetInstance<USB.IUsbSerialPortNotifier>())
		{
		}

		private readonly ILog _logger = LogManager.GetLogger(typeof(SabreUsbChannel));

		public SabreUsbChannel(USB.IUsbSerialPortNotifier notifier)
		{
			Name = "USB";
			_notifier = notifier;
		    if (_notifier == null)
		        _logger.Debug("USB channel was initialized with no notifier.");
		}

        /// <summary>
        /// Nothing is persisted for this channel. The port comes from the notifier at each open,
        /// and the baud rate is fixed at 115200.
        /// </summary>
        public override IChannelSettings Settings
        {
            get { return new NullChannelSettings(); } // Not supported on this channel.
            set { } // Not supported on this channel.
        }

        /// <summary>
        /// Always returns <c>true</c> on this channel.
        /// </summary>
        public override bool RefreshSettings()
        {
            return true;
        }

		protected override bool InternalOpen(string connectionData)
		{
			// Fails without creating a serial channel when there is no notifier or no device.
			if (_notifier == null || !_notifier.Present)
			{
				_logger.Debug("SabreNotifier indicated that there is currently no device attached via USB.");
				return false;
			}

			// The port is read at open time, so a device that comes back on a different COM number
			// is used at the next open.
			_internalChannel = new RS232Channel(new RS232ChannelSettings
													{
														Port = Convert.ToInt16(_notifier.SerialPort),
														BaudRate = Baud.Rate_115200
													});

			return _internalChannel.Open(connectionData);
		}

		protected override bool InternalClose()
		{
			bool toReturn = true;

            // The field is cleared before closing, so Input and Output return null from here on.
            // Returns true when nothing was open.
            RS232Channel temp = _internalChannel;
            if (temp != null)
            {
                _internalChannel = null;
                toReturn = temp.Close();
                temp.Dispose();
            }
            return toReturn;
		}

		public override Stream Input
		{
			// Both streams are null while the channel is closed.
			get { return _internalChannel == null ? null : _internalChannel.Input; }
		}

		public override Stream Output
		{
			get { return _internalChannel == null ? null : _internalChannel.Output; }
		}
	}

	/// <summary>
	/// Persistence mapping for the <see cref="SabreUsbChannel"/>.
	/// </summary>
	public class SabreUsbChannelMap : SubclassMap<SabreUsbChannel>
	{
		public SabreUsbChannelMap()
		{
			//Set the intefrace that nhibernate will use to load a proxy of this type.
			Proxy(typeof(IChannel));

			//Set the value that will be stored in the DB as the channel type.
			DiscriminatorValue("SabreUSB");
		}
	}
}
