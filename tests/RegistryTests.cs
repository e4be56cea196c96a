/*
 * Checks that the first-time channel initializers registered by CommStreamsRegistry fill an empty
 * channel collection with five named channels of the expected types, in order, and that running
 * them again adds nothing.
 */
using System.Linq;
using Tormera.Common;
using Tormera.Communications.Registry;
using Tormera.Communications.Sabre;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void InitializersFromTheRegistryFillAnEmptyCollectionOnce()
        {
            // ObjectFactory.Container is static, so this registration persists for later tests in
            // the run.
            ObjectFactory.Container.Configure(c => c.AddRegistry<CommStreamsRegistry>());
            var initializers = ObjectFactory.Container.GetAllInstances<IFirstTimeChannelInitializer>().ToList();
            var data = new ChannelData();

            initializers.ForEach(i => i.InitializeChannels(data));

            Assert.Equal(new[] { "Null", "USB", "Permanent IP", "IP Stream", "Dial-up IP" }, data.Keys.ToArray());
            Assert.IsType<NullChannel>(data["Null"]);
            Assert.IsType<SabreUsbChannel>(data["USB"]);
            Assert.IsType<PermanentNetworkConnection>(data["Permanent IP"]);
            Assert.IsType<TcpChannel>(data["IP Stream"]);
            Assert.IsType<DialUpNetworkConnection>(data["Dial-up IP"]);

            // A second run over a collection that is already filled leaves its 5 channels
            // unchanged.
            initializers.ForEach(i => i.InitializeChannels(data));
            Assert.Equal(5, data.Count);
        }
    }
}
