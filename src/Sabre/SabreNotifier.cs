/*
 * Watches for a USB serial device that may report either of two product IDs, a current one and a
 * legacy one, through two inner notifiers, and merges them into one presence flag. A
 * PresentChanged from either inner notifier recomputes the combined flag, and this object raises
 * its own PresentChanged only when that combined value changes. Port and channel requests go to
 * the current-ID notifier while it is present, and to the legacy one otherwise. Disposing unhooks
 * both inner notifiers and then disposes them.
 */
using System;
using Tormera.Common;

namespace Tormera.Communications.Sabre
{
	public class SabreNotifier : USB.IUsbSerialPortNotifier
	{

		private const int VendorId = 0x483;
		private const int ProductId = 0xA0FD;
		private const int LegacyProductId = 0x5740;
		private const string ProductName = "Sabre";

		/// <summary>
		/// Both inner notifiers share the vendor ID and product name and differ only in product ID.
		/// </summary>
		private readonly USB.IUsbSerialPortNotifier _currentNotifier = new InnerNotifier(VendorId, ProductId, ProductName);
		private readonly USB.IUsbSerialPortNotifier _legacyNotifier = new InnerNotifier(VendorId, LegacyProductId, ProductName);

		private bool _currentPresence;

		private bool _disposed;

        public SabreNotifier()
        {
            _currentNotifier.PresentChanged += PropagatePresenceChange;
            _legacyNotifier.PresentChanged += PropagatePresenceChange;
            // Seeds the combined flag from whatever each inner notifier found when it was
            // constructed.
            Present = _currentNotifier.Present || _legacyNotifier.Present;
        }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        ~SabreNotifier()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
		{
            if (_disposed)
                return;
		    if (disposing)
		    {
				_currentNotifier.PresentChanged -= PropagatePresenceChange;
				_legacyNotifier.PresentChanged -= PropagatePresenceChange;

                _currentNotifier.Dispose();
                _legacyNotifier.Dispose();
		    }
            _disposed = true;
		}

        private void PropagatePresenceChange(object sender, EventArgs e)
        {
            Present = _currentNotifier.Present || _legacyNotifier.Present;
        }

	    public event EventHandler PresentChanged;

		public bool Present
        {
            get { return _currentPresence; }
            private set
            {
                // Setting the same value again is ignored, so if the legacy device arrives while
                // the current one is already present, no event is raised.
                if (_currentPresence == value) return;
                _currentPresence = value;
                PresentChanged.Raise(this, null);
            }
        }

        public int SerialPort
        {
            get { return _currentNotifier.Present ? _currentNotifier.SerialPort : _legacyNotifier.SerialPort; }
        }

        public IStreamBasedChannel GetChannel()
        {
            return _currentNotifier.Present ? _currentNotifier.GetChannel() : _legacyNotifier.GetChannel();
        }

		/// <summary>
		/// Needed only because UsbSerialPortNotifier is abstract; it adds nothing to the base
		/// class.
		/// </summary>
		private class InnerNotifier : USB.UsbSerialPortNotifier
		{
			public InnerNotifier(int vendorId, int productId, string productName)
				: base(vendorId, productId, productName)
			{
			}
		}
	}
}
