#region Using directives

using System;
using System.Globalization;
using System.Net.Sockets;

using log4net;

using Tormera.Common;
#endregion

namespace Tormera.Communications
{
  /// <summary>
  /// Channel sub-class for sockets.
  /// 
  /// Use a <see cref="TcpChannel"/> to communicate on sockets.
  /// </summary>
  public class TcpChannel : StreamChannelBase
  {
    /// <summary>
    /// Replaced by RefreshSettings whenever it is not connected, so each open after a close gets a
    /// fresh client. A connected client is kept as it is.
    /// </summary>
    private TcpClient tcpClient;

    /// <summary>
    /// 
    /// initial openSettings
    /// 
    /// </summary>
    private TcpChannelSettings channelSettings;

    /// <summary>
    /// Error code associated with last channel-specific error.
    /// </summary>
    private Int32 lastError = 0;

    private readonly ILog logger = LogManager.GetLogger(typeof(TcpChannel));

    /// <summary>
    /// Create a <see cref="TcpChannel"/> with default connection parameters
    /// </summary>
    public TcpChannel()
    {
      // Uses a new TcpChannelSettings, so the channel starts with the TcpChannelDefaults values.
      InternalConstructor(new TcpChannelSettings());
    }

    /// <summary>
    /// Create a <see cref="T:Tormera.Communications.TcpChannel"/> that uses <see cref="T:Tormera.Communications.TcpChannelSettings"/>
    ///
    /// !!! Not for use by application level code.
    /// </summary>
    public TcpChannel(TcpChannelSettings settings)
    {
      InternalConstructor(settings);
    }


    /// <summary>
    /// Shared constructor logic for public constructors.
    /// </summary>
    /// <param name="settings"></param>
    private void InternalConstructor(TcpChannelSettings settings)
    {
      //save default defaults
      channelSettings = settings;
      //build actual defaults
      RefreshSettings();
    }

    #region Inherited Members
    /// <summary>
    /// Update the in-use settings values with the contents of the default settings
    /// instance.
    /// </summary>
    /// <returns>True if settings refresh successful, false otherwise.</returns>
    public override Boolean RefreshSettings()
    {
      //Apply the standing defaults to the socket.
      lastError = 0;


      //In order to connect to multiple endpoints, you must create a new TcpClient instance
      if (tcpClient != null && tcpClient.Client != null && tcpClient.Client.Connected)
          return true;

      //Re-initialize with value of defaults, releasing the client that is replaced.
      if (tcpClient != null) tcpClient.Close();
      tcpClient = new TcpClient
      {
        //Don't let a socket linger around.
        LingerState =
        {
          Enabled = false
        },
        // Push data to the server immediately.
        NoDelay = true,
        // Cache the current value so buffers may possibly survive closure.
        ReceiveBufferSize = channelSettings.ReceiveBufferSize,
        // Cache the current value so buffers may possibly survive closure.
        SendBufferSize = channelSettings.SendBufferSize,
        // Set receive timeout to cached value.
        ReceiveTimeout = channelSettings.ReceiveTimeout,
        // Set send timeout to cached value.
        SendTimeout = channelSettings.SendTimeout
      };

      // Always returns true. If the client is still connected, it is left untouched, so new
      // timeouts or buffer sizes only apply once it has disconnected.
      return true;
    }


    /// <summary>
    /// Accessor for the TcpChannelSettings object used by this channel.
    /// </summary>
    public override IChannelSettings Settings
    {
      get
      {
        return channelSettings;
      }
      set
      {
        // A null value also fails this check and throws. The new settings reach the socket only at
        // the next RefreshSettings, which InternalOpen runs.
        if (!(value is TcpChannelSettings))
        {
          // Error
          throw new ArgumentException("Incorrect type of settings object for network channel.");
        }
        channelSettings = (TcpChannelSettings)value;
      }
    }

    /// <summary>
    /// Perform channel specific close of the channel resources.
    /// </summary>
    /// <returns>True if operation completes without error, false otherwise.</returns>
    protected override Boolean InternalClose()
    {
      Boolean successful = true;

      // Ends in Closed even when Close throws. In that case lastError keeps the socket error code
      // and false is returned.
      ConnectionState = ChannelState.Closing;
      try
      {
        tcpClient.Close();
      }
      catch (SocketException ex)
      {
        lastError = ex.ErrorCode;
        logger.Debug(ex);
        successful = false;
      }
      ConnectionState = ChannelState.Closed;
      return successful;
    }

    /// <summary>
    /// Perform the channel specific open of the underlying I/O. This 
    /// function is expected to handle the transitions in the <see cref="T:Tormera.Communications.ChannelState"/>
    /// to reflect this activity with <see cref="P:Tormera.Communications.StreamChannelBase.ConnectionState"/>
    /// </summary>
    /// <returns>True if operation successful, false otherwise.</returns>
    protected override Boolean InternalOpen(string connectionData)
    {
      Boolean successful = false;

      SettingGroup options;

      try
      {
        options = new SettingGroup(connectionData, ':', ';');
      }
      catch (ArgumentException)
      {
        logger.DebugFormat("Connection settings appear invalid. Value = {0}", connectionData);
        options = new SettingGroup();
      }
      ConnectionState = ChannelState.Connecting;
      try
      {
        // Must run before Connect so that a client closed by an earlier InternalClose is replaced
        // by one with the current timeouts and buffer sizes.
        RefreshSettings();

        //Default to the values pulled from the NIC settings.
        string host = channelSettings.Host;
        int port = channelSettings.Port;

        //Connection data overrides the default.
        if (options.ContainsKey("Host"))
        {
          host = options["Host"];
        }
        if (options.ContainsKey("Port"))
        {
          // A non-numeric port throws FormatException, which this method does not catch. Only
          // SocketException is handled here.
          port = Int32.Parse(options["Port"], CultureInfo.InvariantCulture);
        }
        // Blocks until connected or refused. ReceiveTimeout and SendTimeout do not limit how long
        // the connect takes.
        tcpClient.Connect(host, port);
        if (tcpClient.Connected)
        {
          ConnectionState = ChannelState.Open;
        }
      }
      catch (SocketException ex)
      {
        // Error is only temporary here. The check below turns every state except Open into Closed
        // before returning.
        lastError = ex.ErrorCode;
        UpdateStatusText("Unable to open connection");
        ConnectionState = ChannelState.Error;
        logger.Debug(ex);
      }
      // Callers only ever see Open or Closed after this returns, never Connecting or Error.
      if (ConnectionState == ChannelState.Open)
      {
        successful = true;
      }
      else
      {
        ConnectionState = ChannelState.Closed;
      }
      return successful;
    }

    /// <summary>
    /// Accessor for the outbound I/O stream. 
    /// </summary>
    /// <returns>Null if unavailable, otherwise returns a <see cref="T:System.Net.Sockets.NetworkStream" />.</returns>
    public override System.IO.Stream Output
    {
      get
      {
        // Same NetworkStream instance as Input. Null unless the channel is Open.
        return GetStream();
      }
    }

    /// <summary>
    /// Accessor for the inbound I/O stream.
    /// </summary>
    /// <returns>Null if unavailable, otherwise returns a <see cref="T:System.Net.Sockets.NetworkStream" />.</returns>
    public override System.IO.Stream Input
    {
      get
      {
        return GetStream();
      }
    }
    #endregion

    /// <summary>
    /// Socket error code from the last failed open or close. RefreshSettings resets it to 0.
    /// </summary>
    public Int32 LastErrorCode
    {
      get
      {
        return lastError ;
      }
    }


    /// <summary>
    /// Consolidate the idiom used by Input and Output, which access the identical stream instance.
    /// </summary>
    private NetworkStream GetStream()
    {
      NetworkStream netStream = null;
      // Null is returned when the channel is not Open. A failure below sets Error, so later calls
      // also return null until the channel is reopened.
      if (ConnectionState == ChannelState.Open)
      {
        try
        {
          netStream = tcpClient.GetStream();
        }
        catch (ObjectDisposedException ex)
        {
          // Something has gone wrong remote shutdown perhaps.
          logger.Error("Stream appears to already have been disposed.",ex);
          ConnectionState = ChannelState.Error;
        }
        catch (InvalidOperationException ex)
        {
          // Something has gone wrong remote shutdown perhaps.
          logger.Debug("Invalid operation signaled. Channel was probably closed by remote device.",ex);
          ConnectionState = ChannelState.Error;
        }
      }
      return netStream;
    }

    public override string ToString()
    {
      // Shows the stored settings, not any Host or Port override passed in the connection string.
      return String.Format(CultureInfo.CurrentUICulture, "{0} Port {1}", channelSettings.Host, channelSettings.Port);
    }
  }
}
