/*
 * Exercises the serial side of the communications library: it parses and round-trips settings,
 * shows how serial and modem channels fail on a port number that is absent, checks which channels
 * the serial initializer builds from a hand-filled port list, and runs port discovery against a
 * property service registered in the shared container. The discovery test replaces the container's
 * IPropertyService and clears it again in a finally block, so the registration never outlives that
 * test. The other tests build their objects directly and share no state.
 */
using System.Collections.Generic;
using Tormera.Common;
using Tormera.Common.Services;
using Tormera.Communications.Registry;
using Tormera.Communications.Sabre;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class SerialTests
    {
        // No COM port of this number exists on the machine.
        private const short MissingPort = 250;

        [Fact]
        public void SettingsReadTheComPortElementAndRoundTripEveryField()
        {
            // The fragment carries only ComPort, so every other field keeps its default, which is
            // why the baud rate still reads 9600.
            var parsed = (RS232ChannelSettings)new RS232ChannelSettings().Parse("<ComPort>5</ComPort>");
            Assert.Equal(5, parsed.Port);
            Assert.Equal(Baud.Rate_9600, parsed.BaudRate);

            // Every field gets a non-default value, so a field that either ToString or Parse
            // dropped would change the round-trip text.
            var settings = new RS232ChannelSettings { Port = 12, BaudRate = Baud.Rate_115200, DataBits = DataBitValue.Bits_7, Parity = DataParity.Mark, StopBits = DataStopBit.StopBit_2 };
            // ToString output is fed to Parse on a fresh instance; equal text on both sides shows
            // the two formats agree.
            var copy = (RS232ChannelSettings)new RS232ChannelSettings().Parse(settings.ToString());
            Assert.Equal(settings.ToString(), copy.ToString());
            Assert.Equal(DataParity.Mark, copy.Parity);
        }

        [Fact]
        public void MissingPortThrowsPortNotPresentOrInUseAndCloseStillSucceeds()
        {
            using (var channel = new RS232Channel(new RS232ChannelSettings { Port = MissingPort }))
            {
                // The failed Open must leave the channel Faulted with no Input stream, and Close
                // on a channel that never opened still returns true.
                Assert.Throws<PortNotPresentOrInUseException>(() => channel.Open());
                Assert.Equal(ChannelState.Faulted, channel.ConnectionState);
                Assert.Null(channel.Input);
                Assert.True(channel.Close());
            }
        }

        [Fact]
        public void ModemOnAMissingPortAnswersNoPingAndItsChannelCannotOpen()
        {
            var modem = new ModemStream();
            // The modem's underlying serial settings are pointed at the absent port before
            // pinging, and PingModem reports false rather than throwing.
            modem.BasePort.Port = MissingPort;
            Assert.False(modem.PingModem());

            // The settings string uses the same ComPort form that RS232ChannelSettings.Parse
            // reads, naming the same absent port 250.
            var channel = new ModemChannel { SettingsAsString = "<ComPort>250</ComPort>" };
            // Open takes a PhoneNumber argument, and the port failure surfaces before any Output
            // stream is set.
            Assert.Throws<PortNotPresentOrInUseException>(() => channel.Open("PhoneNumber:5551234"));
            Assert.Null(channel.Output);
        }

        [Fact]
        public void InitializerMakesASerialChannelAt19200AndAModemChannelFromTheFoundPorts()
        {
            // FoundPorts hands the initializer a fixed list instead of a scan of the machine.
            var resources = new FoundPorts();
            // The AllPorts key becomes the key under which the built channel is stored in the
            // channel data.
            resources.AllPorts.Add("Com 3", new PortInfo(typeof(RS232Channel), "<ComPort>3</ComPort>", false) { PortType = ConnectionType.SerialCom });
            resources.AllPorts.Add("Modem on Com 4", new PortInfo(typeof(ModemChannel), "<ComPort>4</ComPort>", false) { PortType = ConnectionType.Modem });
            var data = new ChannelData();

            new SerialChannelInitializer(resources).InitializeChannels(data);

            // Only the port number comes from the PortInfo string; the 19200 baud rate differs
            // from the 9600 default seen above, so the initializer sets it itself.
            var serial = (RS232ChannelSettings)Assert.IsType<RS232Channel>(data["Com 3"]).Settings;
            Assert.Equal(3, serial.Port);
            Assert.Equal(Baud.Rate_19200, serial.BaudRate);
            Assert.Equal(4, ((RS232ChannelSettings)Assert.IsType<ModemChannel>(data["Modem on Com 4"]).Settings).Port);
            // Null and USB entries are added alongside the ports that were passed in.
            Assert.IsType<NullChannel>(data["Null"]);
            Assert.IsType<SabreUsbChannel>(data["USB"]);
        }

        [Fact]
        public void DiscoveryAsksForExcludedPortsAndFindsNoneWithoutComPorts()
        {
            var properties = new ExcludedPorts();
            // AvailableCommunicationResources reads its exclusion list through this registered
            // instance.
            ObjectFactory.Container.Configure(c => c.For<IPropertyService>().Use(properties));
            try
            {
                using (var resources = new AvailableCommunicationResources())
                {
                    Assert.Empty(resources.AllPorts);
                    Assert.Equal(0, resources.NumberOfSerialPorts);
                }
                // Exactly one property is read, once, during discovery.
                Assert.Equal(new[] { "PortScanning.Exclude" }, properties.Asked);
            }
            finally
            {
                // ClearAll runs even when an assertion above throws.
                ObjectFactory.Container.Configure(c => c.For<IPropertyService>().ClearAll());
            }
        }

        private class FoundPorts : IAvailableCommunicationResources
        {
            public Dictionary<string, PortInfo> AllPorts { get; } = new Dictionary<string, PortInfo>();
        }

        private class ExcludedPorts : IPropertyService
        {
            public readonly List<string> Asked = new List<string>();

            public T GetValue<T>(string name)
            {
                Asked.Add(name);
                // Whatever name is asked, a comma-separated port list comes back; the cast through
                // object succeeds only when T is string.
                return (T)(object)"COM1,COM2";
            }
        }
    }
}
