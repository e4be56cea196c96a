/*
 * Finds the serial ports on this machine that can actually be opened and records them in two
 * forms: a dictionary keyed "Com N" that maps to the port number, and a SerialPorts DataTable with
 * one row per port holding the number, the machine name and an Available flag. Construction
 * creates the table, runs the scan and can then fill the rows. A caller that defers filling can
 * first call RemovePort to drop ports, and then call UpdateDataSet to write the rows that remain.
 * RemovePort trims both the table and the dictionary, so the two stay in step.
 */
namespace Tormera.Communications
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO.Ports;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using Tormera.Common;
	using Tormera.Common.Services;
	using log4net;

    /// <summary>
    /// This type can be used as an input to a DI container or followed up with any implementation of <see cref="IAvailableSerialPorts"/>.
    /// </summary>
    public class AvailableSerialPorts : DataSet, IAvailableSerialPorts
    {
        #region Constructors

        /// <summary>
        /// Scans and fills the table right away.
        /// </summary>
        public AvailableSerialPorts()
        {
            InternalConstructor(true);
        }

        /// <summary>
        /// Passing false leaves the table empty after the scan, so a caller can prune the
        /// dictionary with RemovePort before calling UpdateDataSet.
        /// </summary>
        public AvailableSerialPorts(bool updateTheDataSet)
        {
            InternalConstructor(updateTheDataSet);
        }

        /// <summary>
        /// The table must exist before UpdateDataSet adds rows to it. Any failure is logged and
        /// rethrown with throw, which keeps the original stack trace.
        /// </summary>
        private void InternalConstructor(bool updateTheDataSet)
        {
            // Pushes a context label onto the log4net NDC stack; the using pops it when the block
            // ends, even when an exception leaves the block.
            using (ThreadContext.Stacks["NDC"].Push("AvailableSerialPorts.InternalConstructor"))
            {
                try
                {
                    CreateTable();
                    ScanForRs232Channels();

                    if (updateTheDataSet)
                    {
                        UpdateDataSet();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Unhandled exception in AvailableSerialPorts internal constructor.", ex);
                    throw;
                }
            }
        }

        /// <summary>
        ///   Gets a collection of <see cref="Serial">Serial Ports</see> as name, object pairs
        /// </summary>
        /// <value> The serial ports. </value>
        public Dictionary<string, short> SerialPortList
        {
            get { return _rs232Ports; }
        }

        #endregion

        #region Internal Methods

        private void CreateTable()
        {
            // Create and initializes the datable in the static dataset.
            var rs232Data = new DataTable("SerialPorts") {Locale = CultureInfo.InvariantCulture};

            rs232Data.Columns.Add("ComPort", typeof (int));
            rs232Data.Columns.Add("Server", typeof (string));
            rs232Data.Columns.Add("Available", typeof (bool));

            Tables.Add(rs232Data);
        }

        /// <summary>
        /// Performs a system-wide scan for available Win32 Rs232 communications ports and adds them into a public readonly collection
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void ScanForRs232Channels()
        {
            using (ThreadContext.Stacks["NDC"].Push("AvailableSerialPorts.ScanForRS232Channels"))
            {
                // The dictionary is rebuilt on every scan, so only ports found by the latest scan
                // remain in it.
                _rs232Ports = new Dictionary<string, short>();
                var serialPortPattern = new Regex(@"COM\d+", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                var excluded = new List<string>();
                // The exclusion list comes from the PortScanning.Exclude property as
                // comma-separated names. Each name is compared exactly against the names returned
                // by GetPortNames. Without a property service, every port is tested.
                var propertyService = ObjectFactory.TryGetInstance<IPropertyService>();
                if (propertyService != null)
                {
                    string excludedPorts = propertyService.GetValue<string>("PortScanning.Exclude");
                    _logger.DebugFormat("PortScanning.Exclude = {0}", excludedPorts);
                    excluded.AddRange(excludedPorts.Split(','));
                }
                else
                {
                    _logger.Debug("Property service not available. All ports will be scanned.");
                }

                foreach (var port in SerialPort.GetPortNames())
                {
                    _logger.DebugFormat("Testing port with name '{0}'", port);
                    if (excluded.Contains(port))
                    {
                        _logger.DebugFormat("Port '{0}' is excluded from the scan operation. Proceeding to next port.", port);
                        continue;
                    }

                    using (ThreadContext.Stacks["NDC"].Push(port))
                    {
                        // The pattern may match inside a longer name, and only the matched text is
                        // used. For example, "COM12" becomes "12" once its first three characters
                        // are dropped, so portNum is 12 and the key is "Com 12".
                        Match match = serialPortPattern.Match(port);

                        if (match.Success)
                        {
                            var portNum = short.Parse(match.Value.Substring(3, match.Value.Length - 3), CultureInfo.InvariantCulture);
                            var channelSettings = new RS232ChannelSettings
                                                  {
                                                          Port = portNum
                                                  };

                            // A port is listed only if Open returns true. The finally closes it
                            // and the using disposes it, so the scan leaves no port held open.
                            using (var channel = new RS232Channel(channelSettings))
                            {
                                try
                                {
                                    // initialize and open the channel
                                    if (channel.Open(string.Empty))
                                    {
                                        var key = "Com " + portNum.ToString(CultureInfo.InvariantCulture);
                                        // add it to the collection if it's available.
                                        _rs232Ports.Add(key, portNum);
                                    }
                                }
                                catch (PortNotPresentOrInUseException)
                                {
                                    // Ports that are missing or busy are expected here and are
                                    // only logged. Other communication errors are also logged, and
                                    // the scan moves on to the next port.
                                    _logger.DebugFormat("COM{0} does not exist or is in use.", portNum);
                                    // Ignore since it is expected to not always find a port.
                                }
                                catch (CommunicationsException e)
                                {
                                    _logger.Debug("Caught CommunicationsException", e);
                                }
                                finally
                                {
                                    channel.Close();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one row per dictionary entry without clearing the table first, so each extra
        /// call adds duplicate rows.
        /// </summary>
        internal void UpdateDataSet()
        {
            // add the values in _rs232Ports to the datatable
            foreach (short port in _rs232Ports.Values)
            {
                DataRow newRow = Tables["SerialPorts"].NewRow();
                newRow["ComPort"] = port;
                newRow["Server"] = Environment.MachineName;
                newRow["Available"] = true;

                Tables["SerialPorts"].Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Removes every table row with this port number and calls AcceptChanges, so the rows are
        /// gone rather than left marked as deleted. It then removes the first dictionary entry that
        /// holds the number.
        /// </summary>
        internal void RemovePort(short iPort)
        {
            DataRow[] foundRows = Tables["SerialPorts"].Select(
                string.Format(CultureInfo.InvariantCulture, "ComPort={0}", iPort));

            if (foundRows.Length > 0)
            {
                foreach (DataRow row in foundRows)
                {
                    Tables["SerialPorts"].Rows.Remove(row);
                }

                Tables["SerialPorts"].AcceptChanges();
            }

            foreach (var entry in _rs232Ports)
            {
                if (entry.Value == iPort)
                {
                    _rs232Ports.Remove(entry.Key);
                    // Breaking right after Remove ends the loop before the enumerator takes
                    // another step, since the changed dictionary would make that step throw.
                    break;
                }
            }
        }



        #endregion

        #region Public Methods / Methods and properties for interfaces

        public DataTable SerialPortsTable
        {
            get { return Tables["SerialPorts"]; }
        }

        #endregion

        #region Data Members

        private Dictionary<string, short> _rs232Ports;

        private readonly ILog _logger = LogManager.GetLogger(typeof (AvailableSerialPorts));

        #endregion
    }
}
