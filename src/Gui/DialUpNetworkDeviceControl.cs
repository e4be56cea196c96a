/*
 * Lets the user either dial a typed phone number with user and password, or pick a phonebook entry
 * listed by the Netdial component, and converts that choice to and from a settings string through
 * ConnectionParameters. The constructor fills the combo once, and both radio buttons share one
 * CheckedChanged handler that enables only the active side's inputs.
 */
using System;
using System.IO.Ports;
using System.Security;
using System.Windows.Forms;
using log4net;
using nsoftware.IPWorks;
using Tormera.Core;

namespace Tormera.Communications.Gui
{
    /// <summary>
    /// This control allows a user to set-up a ras dialup network. It automatically enumerates
    /// all avaialable phonebooks.
    /// </summary>
    public partial class DialUpNetworkDeviceControl : UserControl, IDeviceConnectionSettings
    {
        private readonly ILog _logger = LogManager.GetLogger(typeof(DialUpNetworkDeviceControl));

        public DialUpNetworkDeviceControl()
        {
            InitializeComponent();

            // fill the combo with connections
            FillConnectionCombo();
        }

        #region Implementation of IDeviceConnectionSettings

        /// <summary>
        /// Gets or sets the parameters that are then forwarded to
        /// configure the device
        /// </summary>
        public string ConnectionParameters
        {
            get
            {
                var result = new Common.SettingGroup();

                // Only the active mode's keys are written: either Phonebook alone, or PhoneNumber,
                // User and an encrypted Password.
                if (radioButtonPredefined.Checked)
                {
                    result["Phonebook"] = comboBoxConnections.Text;
                }
                else
                {
                    result["PhoneNumber"] = textBoxNumber.Text;
                    result["User"] = textBoxUser.Text;

                    result["Password"] = new DialUpEncryptionHelper().Encrypt(textBoxPassword.Text);
                }

                return result.ToString();
            }
            set
            {
                Common.SettingGroup result;

                // Unparseable text is logged and replaced by an empty group, which lacks
                // PhoneNumber and so takes the phonebook branch.
                try
                {
                    result = new Common.SettingGroup(value, ':', ';');
                }
                catch (ArgumentException)
                {
                    _logger.DebugFormat("Connection settings appear invalid. Value = {0}", value);

                    result = new Common.SettingGroup();
                }

                // Setting Checked raises the shared CheckedChanged handler, which switches the
                // enabled inputs.
                if (result.ContainsKey("PhoneNumber"))
                {
                    // it is definitely a phone number
                    radioButtonPhoneNumber.Checked = true;

                    textBoxNumber.Text = result["PhoneNumber"];
                    textBoxUser.Text = result["User"];
                    textBoxPassword.Text = new DialUpEncryptionHelper().Decrypt(result["Password"]).ConvertToUnsecureString();
                }
                else
                {
                    // it must a phonebook
                    radioButtonPredefined.Checked = true;
                    // A name not in the list is replaced through TextChanged by the first entry;
                    // e.g. "Office" with entries "Home" and "Work" ends up as "Home".
                    comboBoxConnections.Text = result["Phonebook"];
                }
            }
        }

        #endregion

        private void FillConnectionCombo()
        {
            comboBoxConnections.Items.Clear();

            // The handler is attached only for the ListPhonebook call and then detached, so a
            // repeat fill cannot add each entry twice through a doubled subscription.
            netdial.OnPhonebookEntry += NetdialOnPhonebookEntry;
            netdial.ListPhonebook();
            netdial.OnPhonebookEntry -= NetdialOnPhonebookEntry;

            if (comboBoxConnections.Items.Count > 0)
            {
                // pick the first one
                comboBoxConnections.SelectedIndex = 0;
            }
        }

        private void NetdialOnPhonebookEntry(object sender, NetdialPhonebookEntryEventArgs e)
        {    
            comboBoxConnections.Items.Add(e.Entry);
        }

        /// <summary>
        /// Both radio buttons raise this handler, but it reads only radioButtonPredefined, so
        /// either event gives the same enabled state.
        /// </summary>
        private void radioButtonPredefined_CheckedChanged(object sender, EventArgs e)
        {
            var val = radioButtonPredefined.Checked;
            comboBoxConnections.Enabled = val;
            textBoxNumber.Enabled = !val;
            textBoxUser.Enabled = !val;
            textBoxPassword.Enabled = !val;
        }

        private void comboBoxConnections_TextChanged(object sender, EventArgs e)
        {
            // Unmatched text leaves SelectedIndex at -1 and is replaced by the first entry; with
            // no entries, the typed text is kept.
            if (comboBoxConnections.SelectedIndex < 0 && comboBoxConnections.Items.Count > 0)
            {
                // pick the first one
                comboBoxConnections.SelectedIndex = 0;
            }
        }
    }
}
