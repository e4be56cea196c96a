using System;
using System.IO;
using System.IO.Ports;
using System.Security.Permissions;

using log4net;

namespace Tormera.Communications
{
  /// <summary>
  /// Specialize the <see cref="SerialPort" /> so that a removed USB serial device does not break disposal of the port.
  /// </summary>
  public class UsbSafeSerialPort : SerialPort
  {
    private readonly ILog _logger = LogManager.GetLogger(typeof(UsbSafeSerialPort));

    private Stream theBaseStream;

    /// <summary>
    /// Hides SerialPort.Open, so a call through a SerialPort reference skips the fixer and the
    /// stream stash.
    /// </summary>
    public new void Open()
    {
      try
      {
        // A failure here is only logged, and the port is still opened.
        SerialPortFixer.Execute(this.PortName);
      }
      catch (Exception e)
      {
        _logger.Debug("Catching and ignoring exception from SerialPortFixer.", e);
      }

      try
      {
        base.Open();
        // Stash this stream instance for future reference and cancel its finalization
        theBaseStream = this.BaseStream;
        // Suppressing finalization keeps a stream whose USB device was removed from being
        // finalized by the runtime. Dispose closes it and re-registers it later.
        GC.SuppressFinalize(this.BaseStream);
      }
      catch (Exception e)
      {
        _logger.Debug(String.Format("Caught exception upon attempt to open {0} at {1}", PortName, BaudRate), e);
        // Rethrown after logging, so callers still see the open failure.
        throw;
      }
    }

    /// <summary>
    /// Hides Component.Dispose. Calls through a SerialPort reference still reach the override
    /// below.
    /// </summary>
    public new void Dispose()
    {
      Dispose(true);
    }

    protected override void Dispose(Boolean disposing)
    {
      _logger.Debug(String.Format("Dispose Requested. (disposing = {0})", disposing));
      if (disposing)
      {
        this.Container?.Dispose();
      }
      if (theBaseStream != null)
      {
        try
        {
          // If the stream can no longer read, it is left alone and stays referenced, with
          // finalization still suppressed.
          if (theBaseStream.CanRead)
          {
            // Closed and re-registered only once, since the reference is cleared afterwards.
            theBaseStream.Close();
            // Prevent our "bad" instance from interfering in other instances.
            GC.ReRegisterForFinalize(theBaseStream);
            theBaseStream = null;
          }
        }
        catch (Exception e)
        {
          _logger.Debug("Exception in BaseStream disposal caught and ignored.", e);
        }
      }
      base.Dispose(disposing);
    }
  }
}
