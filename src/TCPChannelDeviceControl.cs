using System;
using System.Windows.Forms;
using System.Globalization;

using log4net;

using Tormera.Common;

namespace Tormera.Communications
{
  public partial class TCPChannelDeviceControl : UserControl, IDeviceConnectionSettings
  {
    /// <summary>
    /// Store the state for this device.
    /// </summary>
    private SettingGroup settings = new SettingGroup();
    private ILog logger = LogManager.GetLogger(typeof(TCPChannelDeviceControl));

    public TCPChannelDeviceControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Configure this control from a set of settings.
    /// </summary>
    public String ConnectionParameters
    {
      set
      {
        try
        {
          // Same "Key:value;Key:value" format that TcpChannel.InternalOpen parses. Bad input falls
          // back to an empty group, which UpdateControls then fills with defaults.
          settings = new SettingGroup(value, ':', ';');
        }
        catch (ArgumentException ex)
        {
          logger.DebugFormat("Caught argument exception attempting to process setting string {0}. Default values will be used instead.", value);
          logger.Debug("Exception associated with previous message.", ex);
          settings = new SettingGroup();
        }
        UpdateControls();
      }
      get
      {
        return settings.ToString();
      }
    }

    private void UpdateControls()
    {
      //Extract our value from the group of settings.
      if (!settings.ContainsKey("Host"))
      {
        // Writes the default back into the group so that ConnectionParameters returns a complete
        // string.
        settings["Host"] = "127.0.0.1";
      }
      ipEditHost.Host = settings["Host"];
      if (!settings.ContainsKey("Port"))
      {
        // 1 matches the port box minimum and TcpChannelDefaults.Port.
        settings["Port"] = Convert.ToString(1);
      }
      try
      {
        // A port that is not a number from 1 to 65535 falls back to the default, as a missing
        // one does, in both the box and the group.
        numericUpDownPort.Value = Convert.ToUInt16(settings["Port"]);
      }
      catch (Exception ex) when (ex is ArgumentOutOfRangeException || ex is FormatException || ex is OverflowException)
      {
        settings["Port"] = Convert.ToString(1);
        numericUpDownPort.Value = 1;
      }
    }

    private void ipEditHost_HostChanged(object sender, EventArgs e)
    {
      settings["Host"] = ipEditHost.Host;
    }

    private void numericUpDownPort_ValueChanged(object sender, EventArgs e)
    {
      // Invariant culture keeps the port as plain digits, e.g. "502", which InternalOpen parses
      // with the same culture.
      settings["Port"] = Convert.ToString(numericUpDownPort.Value, CultureInfo.InvariantCulture);
    }

    private void SelectEntireContentOnEnter(Object sender, EventArgs e)
    {
      // Selecting the whole text on entry means typing replaces the old port instead of adding to
      // it.
      numericUpDownPort.Select(0, numericUpDownPort.Text.Length);
    }
  }
}
