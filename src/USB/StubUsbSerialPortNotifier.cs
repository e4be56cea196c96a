/*
 * A notifier that reports a device as present on port 20 from construction and returns a null
 * channel named after that port instead of opening hardware. Callers can set both Present and
 * SerialPort, and setting Present raises PresentChanged only when the value changes.
 */
using System;
using Tormera.Common;

namespace Tormera.Communications.USB
{
	public sealed class StubUsbSerialPortNotifier : IUsbSerialPortNotifier
	{
		private bool _present;

        public StubUsbSerialPortNotifier()
        {
            Present = true;
            SerialPort = 20;
        }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

        ~StubUsbSerialPortNotifier()
        {
            Dispose(false);
        }

        private bool _disposed;

        void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
            }
            _disposed = true;
        }

        public bool Present
        {
            get { return _present; }
            set
            {
                if (_present == value) return;
                _present = value;
                PresentChanged.Raise(this, EventArgs.Empty);
            }
        }

        public int SerialPort { get; set; }

	    public IStreamBasedChannel GetChannel()
	    {
	        // With the default port, the name reads "Dummy Channel Simulating COM20".
	        return new NullChannel
	                   {
	                       Name = string.Format("Dummy Channel Simulating COM{0}", SerialPort)
	                   };
	    }

	    public event EventHandler PresentChanged;
	}
}
