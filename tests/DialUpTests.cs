/*
 * Tests for the dial-up connection, its settings and its view model. The connection is opened by
 * phone number with user and encrypted password, or by phonebook entry, and a failed Open must
 * leave its fault texts. Close must wait for its configured delay. The settings must parse,
 * describe and copy DelayAfterClose. The view model must turn a combined parameter string into its
 * fields and back.
 */
using System.Diagnostics;
using System.Linq;
using Tormera.Communications.ViewModel;
using Tormera.Core;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class DialUpTests
    {
        /// <summary>
        /// Encrypted once and reused in every connection string. The view model decrypts it back to
        /// "pw".
        /// </summary>
        private static readonly string Password = new DialUpEncryptionHelper().Encrypt("pw");

        public DialUpTests()
        {
            // xUnit builds a new instance for each test, so TestPhonebook.Use runs before every
            // test.
            TestPhonebook.Use();
        }

        private static DialUpNetworkConnection Connection()
        {
            // A 10 ms delay after close keeps Close short in the tests that do not measure it.
            return new DialUpNetworkConnection { SettingsAsString = "<DelayAfterClose>10</DelayAfterClose>" };
        }

        [Fact]
        public void OpensByPhoneNumberWithCredentialsOrByPhonebookEntry()
        {
            var byNumber = Connection();
            Assert.True(byNumber.Open("PhoneNumber:5551234;User:ops;Password:" + Password));
            Assert.Equal("Connected", byNumber.StatusText);
            Assert.Equal(ChannelState.Open, byNumber.ConnectionState);
            Assert.True(byNumber.Close());

            var byEntry = Connection();
            Assert.True(byEntry.Open("Phonebook:plant"));
            Assert.Equal("Connected", byEntry.StatusText);
            Assert.True(byEntry.Close());
        }

        [Fact]
        public void EntryNotInThePhonebookFailsWithTheFaultText()
        {
            var connection = Connection();

            // "nowhere" is not a phonebook entry, so Open returns false.
            Assert.False(connection.Open("Phonebook:nowhere"));

            // StatusText shows the general fault text, while LastStatusText keeps the more
            // specific reason.
            Assert.Equal(DialUpNetworkConnectionText.Fault, connection.StatusText);
            Assert.Equal(DialUpNetworkConnectionText.UnableToConnect, connection.LastStatusText);
            Assert.Equal(ChannelState.Faulted, connection.ConnectionState);
        }

        [Fact]
        public void CloseWaitsTheDelayAfterClose()
        {
            var connection = new DialUpNetworkConnection { SettingsAsString = "<DelayAfterClose>300</DelayAfterClose>" };
            connection.Open("Phonebook:office");

            var watch = Stopwatch.StartNew();
            Assert.True(connection.Close());
            // The bound is 290 rather than 300, which leaves 10 ms of slack for timer resolution.
            Assert.True(watch.ElapsedMilliseconds >= 290);
        }

        [Fact]
        public void SettingsParseShowAndCopyTheDelay()
        {
            // Parse returns the base settings type, hence the cast.
            var settings = (DialUpNetworkSettings)new DialUpNetworkSettings().Parse("<DelayAfterClose>10</DelayAfterClose>");
            Assert.Equal("Delay after close: 10 ms", settings.ToString());
            // An unclosed tag does not parse, and the earlier value of 10 is kept.
            settings.Parse("<DelayAfterClose>20");
            Assert.Equal(10, settings.DelayAfterClose);

            var changes = 0;
            var copy = new DialUpNetworkSettings();
            copy.Changed += (s, e) => changes++;
            // CopySettingsFrom accepts either a connection or a settings object. The second copy
            // brings the same 10 and changes nothing, so Changed is counted once across both
            // copies.
            copy.CopySettingsFrom(new DialUpNetworkConnection { Settings = settings });
            copy.CopySettingsFrom(settings);
            Assert.Equal(10, copy.DelayAfterClose);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ViewModelSelectsAPhonebookEntryOrRoundTripsAPhoneNumber()
        {
            var connections = new AvailablePppConnections();
            // The connections listed are exactly the test phonebook's entries, in the same order.
            Assert.Equal(TestPhonebook.Entries, connections.GetConnections().ToArray());
            var model = new DialUpIpChannelSettingViewModel(connections);

            // Assigning the combined string fills the model's fields, and reading it rebuilds the
            // same string.
            model.CombinedParameterString = "Phonebook:plant";
            Assert.True(model.UsePredefinedNetwork);
            Assert.Equal("plant", model.PhonebookEntries.SelectedValue);
            Assert.True(model.SettingsValid);
            Assert.Equal("Phonebook:plant", model.CombinedParameterString);

            var byNumber = "PhoneNumber:5551234;User:ops;Password:" + Password;
            model.CombinedParameterString = byNumber;
            Assert.False(model.UsePredefinedNetwork);
            // The model holds the decrypted password as a secure string, and
            // ConvertToUnsecureString turns it back into plain text.
            Assert.Equal("pw", model.Password.ConvertToUnsecureString());
            Assert.True(model.SettingsValid);
            Assert.Equal(byNumber, model.CombinedParameterString);

            // An empty phone number makes the settings invalid even though a user is given.
            model.CombinedParameterString = "PhoneNumber:;User:ops;Password:";
            Assert.False(model.SettingsValid);
        }
    }
}
