#region Using directives

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Net;
using System.Text;
using System.Xml;


using log4net;
using Tormera.Common;
#endregion

namespace Tormera.Communications
{
  /// <summary>
  /// Default values for the settings of a socket.
  /// </summary>
  internal class TcpChannelDefaults
  {
    /// <summary>
    /// Size in bytes (8 KiB), given to TcpClient buffer sizes.
    /// </summary>
    public const Int32 BufferSize = 8192;
    /// <summary>
    /// Milliseconds, as TcpClient timeouts use. 10000 is 10 seconds.
    /// </summary>
    public const Int32 Timeout = 10000;
    public const String Host = "127.0.0.1";
    /// <summary>
    /// 1 lies inside the 0 to 65535 range that ValidatePortNumber accepts.
    /// </summary>
    public const Int32 Port = 1;
  }

  /// <summary>
  /// Manage the state associated with a TcpChannel instance.
  /// 
  /// Provide the following operating parameters.
  /// 
  /// <list type="bullet">
  /// <item>
  /// <description>Host</description>
  /// </item>
  /// <item>
  /// <description>Port</description>
  /// </item>
  /// <item>
  /// <description>ReceiveBufferSize</description>
  /// </item>
  /// <item>
  /// <description>ReceiveTimeout</description>
  /// </item>
  /// <item>
  /// <description>SendBufferSize</description>
  /// </item>
  /// <item>
  /// <description>SendTimeout</description>
  /// </item>
  /// </list>
  ///   
  /// </summary>
  public class TcpChannelSettings :
      GlobalizedObjectBase,
      ISettingsObject,
      IChannelSettings,
      IRaisesChanged
  {
    private readonly ILog logger = LogManager.GetLogger(typeof(TcpChannelSettings));

    private String m_strHost;
    private Int32 m_iPort;
    private Int32 m_iSendTimeout;
    private Int32 m_iReceiveTimeout;
    private Int32 m_iReceiveBuffSize;
    private Int32 m_iSendBuffSize;

    /// <summary>
    /// Create an instance of a <see cref="TcpChannelSettings"/> with default values.
    ///
    /// This constructor is not for public application consumption.
    /// </summary>
    public TcpChannelSettings()
    {
      m_strHost = TcpChannelDefaults.Host;
      m_iPort = TcpChannelDefaults.Port;
      m_iSendTimeout = TcpChannelDefaults.Timeout;
      m_iReceiveTimeout = TcpChannelDefaults.Timeout;
      m_iReceiveBuffSize = TcpChannelDefaults.BufferSize;
      m_iSendBuffSize = TcpChannelDefaults.BufferSize;
    }

    #region Inherited Members

    /// <summary>
    /// Construct a more meaningful description of what
    /// the settings will accomplsh during use. Useful
    /// for UI purposes.
    /// </summary>
    [LocalizedCategory(typeof(TcpChannelSettings), "AddressCategory")]
    public String Description
    {
      get
      {
        // Parse sets m_iPort without validation, so the port can be out of range here. The invalid
        // text is returned instead of throwing.
        if (ValidatePortNumber(m_iPort))
        {
          return String.Format(CultureInfo.CurrentUICulture, TcpChannelSettingsText.DescriptionFormat, m_strHost, m_iPort);
        }
        else
        {
          return TcpChannelSettingsText.InvalidDescription;
        }
      }
    }

    /// <summary>
    /// Update the current settings value from input data.
    /// </summary>
    /// <param name="settings">Serialized set of parameters.</param>
    /// <returns>Successfully updated settings.</returns>
    public IChannelSettings Parse(String settings)
    {
      //Convert our settings to proper <Xml> format
      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources are not fetched while loading.
      doc.XmlResolver = null;
      doc.LoadXml("<root>" + settings + "</root>");

      XmlElement root = doc.DocumentElement;
      foreach (XmlNode node in root.ChildNodes)
      {
        // Fields are set directly, so no Changed event fires and the port is not range-checked.
        // Unknown elements are ignored, and missing ones keep their current values. Non-numeric
        // text throws FormatException partway through, leaving earlier fields already updated.
        switch (node.Name)
        {
          case "Host":
            m_strHost = node.InnerText;
            break;
          case "Port":
            m_iPort = Int32.Parse(node.InnerText);
            break;
          case "SendTimeout":
            m_iSendTimeout = Int32.Parse(node.InnerText);
            break;
          case "ReceiveTimeout":
            m_iReceiveTimeout = Int32.Parse(node.InnerText);
            break;
          case "SendBufferSize":
            m_iSendBuffSize = Int32.Parse(node.InnerText);
            break;
          case "ReceiveBufferSize":
            m_iReceiveBuffSize = Int32.Parse(node.InnerText);
            break;
          default:
            break;
        }
      }
      // Returns this same instance after changing it, not a new copy.
      return this;
    }

    /// <summary>
    /// Override the superclass to return a readable form of the serialized settings.
    /// </summary>
    /// <returns>String.</returns>
    public override string ToString()
    {
      StringBuilder serialized = new StringBuilder();
      // Writes one element per field in the form Parse reads back. Numbers use plain invariant
      // digits.
      serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "Host", m_strHost);
      serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "Port", m_iPort);
      serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "SendTimeout", m_iSendTimeout);
      serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "ReceiveTimeout", m_iReceiveTimeout);
      serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "SendBufferSize", m_iSendBuffSize);
      serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "ReceiveBufferSize", m_iReceiveBuffSize);

      return serialized.ToString();
    }
    #endregion

    #region Network settings
    [LocalizedCategory(typeof(TcpChannelSettings), "AddressCategory")]
    [Editor(typeof(IPNetAddressEditor), typeof(UITypeEditor))]
    [DefaultValue(TcpChannelDefaults.Host)]
    public String Host
    {
      get { return m_strHost; }
      set
      {
        // Changed fires only on an actual change, and it carries the old value.
        if (!m_strHost.Equals(value))
        {
          String previous = m_strHost;
          m_strHost = value;
          RaiseChanged("Host", previous);
        }
      }
    }

    [LocalizedCategory(typeof(TcpChannelSettings), "AddressCategory")]
    [DefaultValue(TcpChannelDefaults.Port)]
    public Int32 Port
    {
      get { return m_iPort; }
      set
      {
        // Out-of-range values throw before assignment, so the port stays unchanged and no event
        // fires.
        if (!ValidatePortNumber(value))
        {
          throw new ArgumentException(
            String.Format(CultureInfo.CurrentUICulture, TcpChannelSettingsText.InvalidPortFormat, value, IPEndPoint.MinPort, IPEndPoint.MaxPort)
          );
        }
        if (!m_iPort.Equals(value))
        {
          Int32 previous = m_iPort;
          m_iPort = value;
          RaiseChanged("Port", previous);
        }
      }
    }

    [LocalizedCategory(typeof(TcpChannelSettings), "AdvancedCategory")]
    [DefaultValue(TcpChannelDefaults.Timeout)]
    public Int32 SendTimeout
    {
      get { return m_iSendTimeout; }
      set
      {
        // Timeouts and buffer sizes are not range-checked here. The TcpClient setters in
        // TcpChannel.RefreshSettings receive them as they are.
        if (!m_iSendTimeout.Equals(value))
        {
          Int32 previous = m_iSendTimeout;
          m_iSendTimeout = value;
          RaiseChanged("SendTimeout", previous);
        }
      }
    }

    [LocalizedCategory(typeof(TcpChannelSettings), "AdvancedCategory")]
    [DefaultValue(TcpChannelDefaults.Timeout)]
    public Int32 ReceiveTimeout
    {
      get { return m_iReceiveTimeout; }
      set
      {
        if (!m_iReceiveTimeout.Equals(value))
        {
          Int32 previous = m_iReceiveTimeout;
          m_iReceiveTimeout = value;
          RaiseChanged("ReceiveTimeout", previous);
        }
      }
    }

    [LocalizedCategory(typeof(TcpChannelSettings), "AdvancedCategory")]
    [DefaultValue(TcpChannelDefaults.BufferSize)]
    public Int32 SendBufferSize
    {
      get { return m_iSendBuffSize; }
      set
      {
        if (!m_iSendBuffSize.Equals(value))
        {
          Int32 previous = m_iSendBuffSize;
          m_iSendBuffSize = value;
          RaiseChanged("SendBufferSize", previous);
        }
      }
    }

    [LocalizedCategory(typeof(TcpChannelSettings), "AdvancedCategory")]
    [DefaultValue(TcpChannelDefaults.BufferSize)]
    public Int32 ReceiveBufferSize
    {
      get { return m_iReceiveBuffSize; }
      set
      {
        if (!m_iReceiveBuffSize.Equals(value))
        {
          Int32 previous = m_iReceiveBuffSize;
          m_iReceiveBuffSize = value;
          RaiseChanged("ReceiveBufferSize", previous);
        }
      }
    }
    #endregion

    #region ISettingsObject interface
    /// <summary>
    /// This event is "raised" duringAccess methods.
    /// </summary>
    public event EventHandler<SettingChangeEventArgs> Changed;

    /// <summary>
    /// Change occcured worthy or raising an event.
    /// </summary>
    /// <param name="name">The name of the Property modified.</param>
    /// <param name="previousValue">The previous value of the Property.</param>
    private void RaiseChanged(String name, Object previousValue)
    {
      // With no subscribers, nothing is raised.
      if (Changed != null)
      {
        Changed(this, new SettingChangeEventArgs(name, previousValue));
      }
    }

    /// <summary>
    /// Copy the settings off the source object.
    /// </summary>
    /// <param name="source">Source object containing desired settings.</param>
    /// <returns>True if able to copy the settings, false otherwise.</returns>
    public Boolean CopySettingsFrom(object source)
    {
      // A null source throws NullReferenceException here.
      logger.DebugFormat("Copy settings from {0}", source.GetType().FullName);
      TcpChannelSettings serial = source as TcpChannelSettings;
      if (serial == null)
      {
        //Handle copy from channel directly.
        TcpChannel channel = source as TcpChannel;
        if (channel != null)
        {
          // Also accepts a TcpChannel and copies from its current settings.
          serial = channel.Settings as TcpChannelSettings;
        }
      }
      if (serial != null)
      {

        // Copied through the setters, so every differing value raises Changed. An out-of-range
        // port throws after Host has already been copied.
        Host = serial.Host;
        Port = serial.Port;

        ReceiveBufferSize = serial.ReceiveBufferSize;
        ReceiveTimeout = serial.ReceiveTimeout;
        SendBufferSize = serial.SendBufferSize;
        SendTimeout = serial.SendTimeout;
      }
      // Returns false when the source was not recognised and nothing was copied.
      return serial != null;
    }

    /// <summary>
    /// Copy the state to the destination object.
    /// </summary>
    /// <param name="destination">Target object to get the settings.</param>
    /// <returns>True if able to copy the settings, false otherwise.</returns>
    public Boolean CopySettingsTo(Object destination)
    {
      TcpChannelSettings serial = destination as TcpChannelSettings;
      // Allow the settings to be copied directly to a channel.
      if (serial == null)
      {
        TcpChannel channel = destination as TcpChannel;
        if (channel != null)
        {
          serial = channel.Settings as TcpChannelSettings;
        }
      }
      if (serial != null)
      {
        // Goes through the destination's CopySettingsFrom, so Changed is raised on the
        // destination.
        serial.CopySettingsFrom(this);
      }
      return serial != null;
    }
    #endregion

    private bool ValidatePortNumber(Int32 port)
    {
      // Both ends are included: IPEndPoint.MinPort is 0 and MaxPort is 65535.
      if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
      {
        return false;
      }
      return true;
    }

  }
}
