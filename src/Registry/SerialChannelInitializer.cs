using System;
using System.Linq;
using Tormera.Communications.Sabre;

namespace Tormera.Communications.Registry
{
    /// <summary>
    /// Initializes the communication channel connection collection if the collection is empty.
    /// </summary>
    public class SerialChannelInitializer : IFirstTimeChannelInitializer
    {
        private readonly IAvailableCommunicationResources _resources;
        public SerialChannelInitializer(IAvailableCommunicationResources resources)
        {
            _resources = resources;
        }

        /// <summary>
        /// Ensures that the list of connections passed
        /// contains at least 1 member of each connection type. 
        /// <para />
        /// If a type is already present in the collection - no action will be taken for it.
        /// </summary>
        /// <param name="data">The collection of connections to be potentially
        /// updated by this initializer.</param>
        public void InitializeChannels(ICommChannelData data)
        {
            //Establish a null channel.
            if (data.Where(a => a.Value is NullChannel).Count() == 0)
            {
                    // Keyed by the channel's own default name.
                    var nullChannel = new NullChannel();
                    data.Add(nullChannel.Name, nullChannel);
            }

            //Convert native com resources to CommStreams channels.
            if (data.Where(a => a.Value is RS232Channel).Count() == 0)
            {
                // Ports are added only when no RS232Channel exists at all; COM ports found later
                // are not added here once one exists.
                foreach (var commResource in _resources.AllPorts.Where(a => a.Value.PortType == ConnectionType.SerialCom))
                {
                    var comConnection = new RS232Channel
                                            {
                                                Name = commResource.Key,
                                                SettingsAsString = commResource.Value.Settings
                                            };
                    ((RS232ChannelSettings)comConnection.Settings).BaudRate = Baud.Rate_19200;
                    data.Add(commResource.Key, comConnection);
                }
            }

            //Convert USB modems detected to CommStreams channels.
            if (data.Where(a => a.Value is ModemChannel).Count() == 0)
            {
                // Same rule as for COM ports: modems are added only when the list holds no
                // ModemChannel.
                foreach (var modemResource in _resources.AllPorts.Where(a => a.Value.PortType == ConnectionType.Modem))
                {
                    data.Add(modemResource.Key,
                             new ModemChannel
                                 {
                                     Name = modemResource.Key,
                                     SettingsAsString = modemResource.Value.Settings
                                 });
                }
            }

            //Add a USB Channel
            if (data.Where(a => a.Value is SabreUsbChannel).Count() == 0)
            {
                // Uses the container-resolving constructor, so the channel shares the registered
                // notifier. Its key is the name "USB" set in that constructor.
                var usbChannel = new SabreUsbChannel();
                data.Add(usbChannel.Name, usbChannel);
            }
        }
    }
}
