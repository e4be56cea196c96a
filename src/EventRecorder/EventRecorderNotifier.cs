/*
 * Configures the base USB serial notifier with a fixed vendor id, product id and product name, and
 * passes null for its two remaining arguments.
 */
using Tormera.Communications.USB;

namespace Tormera.Communications.EventRecorder
{
    public class EventRecorderNotifier : UsbSerialPortNotifier
    {
        private const int VendorId = 0x0483;
        private const int ProductId = 0xa0fe;
        private const string ProductName = "Pulsar";

        public EventRecorderNotifier()
            : base(VendorId, ProductId, ProductName, null, null)
        {
        }
    }
}
