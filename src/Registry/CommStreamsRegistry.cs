/*
 * Configures StructureMap so channel code gets port, connection and resource listings, one shared
 * Sabre USB notifier, and both the serial and the network first-time channel initializers.
 */
using Tormera.Communications.Sabre;

namespace Tormera.Communications.Registry
{
	[System.CLSCompliant(false)]
	public class CommStreamsRegistry : StructureMap.Registry
	{
		public CommStreamsRegistry()
		{
			For<IAvailableSerialPorts>().ContainerScoped().Use<AvailableSerialPorts>().Ctor<bool>().Is(true);
		    // This one SabreNotifier instance is registered under its own type and under the USB
		    // notifier interface, so both requests get the same object.
		    var sabreNotifier = new SabreNotifier();
		    For<SabreNotifier>().Use(sabreNotifier);
            For<USB.IUsbSerialPortNotifier>().Use(sabreNotifier);
			For<IAvailablePppConnections>().Use<AvailablePppConnections>();
			For<IAvailableCommunicationResources>().Use<AvailableCommunicationResources>();
			For<IFirstTimeChannelInitializer>().Add<SerialChannelInitializer>();
			For<IFirstTimeChannelInitializer>().Add<NetworkChannelInitializer>();
		}
	}
}
