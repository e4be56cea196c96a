/*
 * WinForms tests for the TCP and dial-up settings controls. Each control is placed on a shown
 * form. ConnectionParameters is set and read back, or the child controls, found by name, are
 * edited directly, and the resulting connection string is checked.
 */
using System.Linq;
using System.Windows.Forms;
using Tormera.Communications.Gui;
using Xunit;

namespace Tormera.Communications.Tests
{
    public class GuiTests
    {
        /// <summary>
        /// Adds the control to the form and shows it, which creates the window handles of the form
        /// and its controls before the test uses them.
        /// </summary>
        private static T OnForm<T>(Form form, T control) where T : Control
        {
            form.Controls.Add(control);
            form.Show();
            return control;
        }

        [Fact]
        public void TcpControlEditsHostAndPort()
        {
            using (var form = new Form())
            {
                var control = OnForm(form, new TCPChannelDeviceControl());

                control.ConnectionParameters = "Host:10.1.2.3;Port:502";
                Assert.Equal("Host:10.1.2.3;Port:502", control.ConnectionParameters);
                control.ConnectionParameters = "Host:plc.local;Port:502";
                Assert.Equal("Host:plc.local;Port:502", control.ConnectionParameters);
                control.ConnectionParameters = "";
                Assert.Equal("Host:127.0.0.1;Port:1", control.ConnectionParameters);
                // Port 0, a non-numeric port and 70000, which is above the largest TCP port 65535,
                // all become port 1 while the host is kept.
                foreach (var badPort in new[] { "0", "http", "70000" })
                {
                    control.ConnectionParameters = "Host:10.1.2.3;Port:" + badPort;
                    Assert.Equal("Host:10.1.2.3;Port:1", control.ConnectionParameters);
                }

                ((NumericUpDown)control.Controls["numericUpDownPort"]).Value = 8080;
                var hostEditor = (IPEditControl)control.Controls["ipEditHost"];
                // Checking the host editor's last radio button and typing into its only text box
                // gives the host name "gateway" instead of an address.
                hostEditor.Controls.OfType<RadioButton>().Last().Checked = true;
                hostEditor.Controls.OfType<TextBox>().Single().Text = "gateway";
                Assert.Equal("Host:gateway;Port:8080", control.ConnectionParameters);
            }
        }

        [Fact]
        public void DialUpControlShowsThePhonebookOrThePhoneNumber()
        {
            // Set before the control is built, because its combo box is checked for the phonebook
            // entries right after creation.
            TestPhonebook.Use();
            using (var form = new Form())
            {
                var control = OnForm(form, new DialUpNetworkDeviceControl());
                var combo = (ComboBox)control.Controls["comboBoxConnections"];
                Assert.Equal(TestPhonebook.Entries, combo.Items.Cast<string>().ToArray());

                control.ConnectionParameters = "PhoneNumber:5551234;User:ops;Password:" + new DialUpEncryptionHelper().Encrypt("pw");
                Assert.True(((RadioButton)control.Controls["radioButtonPhoneNumber"]).Checked);
                // The string is parsed back with ':' between key and value and ';' between pairs.
                // The password is compared after decryption.
                var back = new Tormera.Common.SettingGroup(control.ConnectionParameters, ':', ';');
                Assert.Equal("5551234", back["PhoneNumber"]);
                Assert.Equal("ops", back["User"]);
                Assert.Equal("pw", Tormera.Core.CoreExtensions.ConvertToUnsecureString(new DialUpEncryptionHelper().Decrypt(back["Password"])));

                control.ConnectionParameters = "Phonebook:plant";
                // A phonebook entry switches the control to the predefined option, selects the
                // entry and round-trips unchanged.
                Assert.True(((RadioButton)control.Controls["radioButtonPredefined"]).Checked);
                Assert.Equal("plant", combo.Text);
                Assert.Equal("Phonebook:plant", control.ConnectionParameters);
            }
        }
    }
}
