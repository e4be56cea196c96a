/*
 * Checks TcpChannelSettings four ways: as text that Parse reads back, as a Port property validated
 * against 0 to 65535, as a source of Changed events when copying from a channel, and as what a
 * property grid shows. Each test builds its own settings. Expected messages and names come from
 * TcpChannelSettingsText rather than literals, so the assertions follow the localized resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class TcpChannelSettingsTests
    {
        [Fact]
        public void ToStringIsReadBackByParse()
        {
            // Each numeric field gets a distinct value, so a mix-up between two fields would
            // change the round-trip text.
            var settings = new TcpChannelSettings { Host = "plc.local", Port = 502, SendTimeout = 11, ReceiveTimeout = 12, SendBufferSize = 13, ReceiveBufferSize = 14 };

            var parsed = (TcpChannelSettings)new TcpChannelSettings().Parse(settings.ToString());

            Assert.Equal(settings.ToString(), parsed.ToString());
            Assert.Equal(14, parsed.ReceiveBufferSize);
            // Description joins the host and the port with the word port, as in plc.local port
            // 502.
            Assert.Equal("plc.local port 502", parsed.Description);
        }

        [Fact]
        public void PortOutsideTheRangeIsRefusedAndAParsedOneGivesTheInvalidDescription()
        {
            var settings = new TcpChannelSettings { Port = 502 };

            // The setter rejects 70000 with InvalidPortFormat filled in with the value and the
            // bounds 0 and 65535, and the previous 502 is kept.
            var error = Assert.Throws<ArgumentException>(() => settings.Port = 70000);
            Assert.Equal(String.Format(TcpChannelSettingsText.InvalidPortFormat, 70000, 0, 65535), error.Message);
            Assert.Equal(502, settings.Port);

            // Parse accepts the same out-of-range port without throwing; the bad value then shows
            // up as InvalidDescription.
            settings.Parse("<Port>70000</Port>");
            Assert.Equal(TcpChannelSettingsText.InvalidDescription, settings.Description);
        }

        [Fact]
        public void CopyFromAChannelRaisesChangedForEachDifferingValue()
        {
            var channel = new TcpChannel();
            // The source settings are the channel's own Settings object, changed in place before
            // copying.
            var source = (TcpChannelSettings)channel.Settings;
            source.Host = "10.0.0.9";
            source.Port = 502;
            var settings = new TcpChannelSettings();
            var changes = new List<string>();
            settings.Changed += (s, e) => changes.Add(e.Name + " was " + e.PreviousValue);

            Assert.True(settings.CopySettingsFrom(channel));

            // Only Host and Port differ from a fresh object, so exactly two events fire, in this
            // order, each carrying the default value it replaced.
            Assert.Equal(new[] { "Host was 127.0.0.1", "Port was 1" }, changes);
            Assert.Equal(source.ToString(), settings.ToString());
        }

        [Fact]
        public void PropertyGridShowsLocalizedNamesCategoriesAndTheAddressEditor()
        {
            // TypeDescriptor reads the attributes the way a property grid does.
            var properties = TypeDescriptor.GetProperties(new TcpChannelSettings());

            Assert.Equal(TcpChannelSettingsText.Host, properties["Host"].DisplayName);
            Assert.Equal(TcpChannelSettingsText.AddressCategory, properties["Host"].Category);
            Assert.Equal(TcpChannelSettingsText.HostDescription, properties["Host"].Description);
            Assert.IsType<IPNetAddressEditor>(properties["Host"].GetEditor(typeof(UITypeEditor)));
            Assert.Equal(TcpChannelSettingsText.ReceiveBufferSize, properties["ReceiveBufferSize"].DisplayName);
            Assert.Equal(TcpChannelSettingsText.AdvancedCategory, properties["ReceiveBufferSize"].Category);
        }
    }
}
