namespace Tormera.Communications
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO.Ports;
	using System.Management;
	using System.Runtime.CompilerServices;
	using Tormera.Core;
	using log4net;
	using log4net.Config;
	using Tormera.Communications.Properties;

    /// <summary>
    ///   This type can be used as an input to a DI container or followed up with any implementation of <see cref="IAvailableCommunicationResources" />.
    /// </summary>
    public class AvailableCommunicationResources : IDisposable, IAvailableCommunicationResources
    {
        #region Constructors

        /// <summary>
        /// Builds the combined port list. Each COM number appears once, either as a serial entry or
        /// as a modem entry, because modem ports are removed from the serial list before the serial
        /// table is filled.
        /// </summary>
        public AvailableCommunicationResources()
        {
            using (ThreadContext.Stacks["NDC"].Push("AvailableCommunicationResources.ctor"))
            {
                // Passing false defers filling the serial table until the modem ports have been
                // removed from the serial list below.
                _serialPorts = new AvailableSerialPorts(false);
                // The modem scan has to run while SerialPortList still holds every opened port, so
                // that each one can be probed for a modem.
                _modemPorts = new AvailableModemPorts(_serialPorts.SerialPortList);

                PortInfo channel;
                string communicationsComponentPropertiesString;
                string portID;

                // Remove serial ports with modems so New ports aren't created for them.
                if (NumberOfModems > 0)
                {
                    // RemovePort matches by port number. It drops the table rows and the list
                    // entry for that port.
                    foreach (var port in _modemPorts.ModemPortList.Values)
                    {
                        _serialPorts.RemovePort(port);
                    }
                }

                // Populate the serial port table.
                _serialPorts.UpdateDataSet();

                #region Build list of available Serial Ports

                _allPorts = new Dictionary<string, PortInfo>();

                foreach (var port in _serialPorts.SerialPortList.Values)
                {
                    // Port 3 gives the key "Com 3". Modem keys carry the "Modem on " prefix, so
                    // the two loops never add the same key. A duplicate key would make Add throw.
                    portID = "Com " + port.ToString(CultureInfo.InvariantCulture);
                    
                    // Port 3 gives the properties string "<ComPort>3</ComPort>".
                    communicationsComponentPropertiesString = "<ComPort>" + port.ToString(CultureInfo.InvariantCulture) + "</ComPort>";

                    channel = new PortInfo(typeof (RS232Channel), communicationsComponentPropertiesString, false)
                    {
                        PortType = ConnectionType.SerialCom
                    };

                    _allPorts.Add(portID, channel);
                }

                #endregion

                #region Build list of available Modem ports

                foreach (var port in _modemPorts.ModemPortList.Values)
                {
                    // Port 3 gives "Modem on Com 3", the same format ScanForModems uses for its
                    // keys.
                    portID = "Modem on Com " + port.ToString(CultureInfo.InvariantCulture);

                    communicationsComponentPropertiesString = "<ComPort>" + port.ToString(CultureInfo.InvariantCulture) + "</ComPort>";

                    channel = new PortInfo(typeof (ModemChannel), communicationsComponentPropertiesString, false)
                    {
                        PortType = ConnectionType.Modem
                    };

                    _allPorts.Add(portID, channel);
                }
                #endregion
            }
        }

        /// <summary>
        /// Counts table rows rather than SerialPortList entries. The two agree only after the
        /// constructor has removed the modem ports and filled the table.
        /// </summary>
        public int NumberOfSerialPorts
        {
            get { return _serialPorts.SerialPortsTable.Rows.Count; }
        }

        /// <summary>
        /// Rows are filled in the AvailableModemPorts constructor, so this equals the number of
        /// modems found.
        /// </summary>
        private int NumberOfModems
        {
            get { return _modemPorts.ModemPortsTable.Rows.Count; }
        }

        /// <summary>
        ///   Gets the serial ports.
        /// </summary>
        /// <value> The serial ports. </value>
        public AvailableSerialPorts SerialPorts
        {
            get { return _serialPorts; }
        }

        /// <summary>
        ///   Gets the modem ports.
        /// </summary>
        /// <value> The modem ports. </value>
        public AvailableModemPorts ModemPorts
        {
            get { return _modemPorts; }
        }

        /// <summary>
        ///   Gets all ports.
        /// </summary>
        /// <value> All ports. </value>
        [ExcludeFromCodeCoverage]
        public Dictionary<string, PortInfo> AllPorts
        {
            get { return _allPorts; }
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Standard dispose pattern: release the data sets, then skip the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The data sets are released only on the Dispose() path. The finalizer path just marks the
        /// instance as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _serialPorts.Dispose();
                    _modemPorts.Dispose();
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was never called.
        /// </summary>
        ~AvailableCommunicationResources()
        {
            Dispose(false);
        }

        #endregion

        #region Data Members

        private readonly AvailableSerialPorts _serialPorts;

        private readonly AvailableModemPorts _modemPorts;

        private readonly Dictionary<string, PortInfo> _allPorts;

        private bool _disposed;

        #endregion
    }

    /// <summary>
    ///   This class manages all <see cref="ModemChannel">Modem ports</see> in the <see cref="IAvailableCommunicationResources">AvailableCommunicationResources</see> collection.
    /// </summary>
    public class AvailableModemPorts : DataSet
    {
        #region Constructors

        /// <summary>
        /// Order matters: the table must exist before UpdateDataSet adds rows to it. The scan reads
        /// a copy of the argument, so the caller's dictionary is not enumerated during probing.
        /// </summary>
        public AvailableModemPorts(Dictionary<string, short> availableSerialPorts)
        {
            _modemPorts = new Dictionary<string, short>();
            CreateTable();
            ScanForModems(availableSerialPorts);
            UpdateDataSet();
        }

        /// <summary>
        ///   Gets the modem port list.
        /// </summary>
        /// <value> The modem port list. </value>
       internal Dictionary<string, short> ModemPortList
        {
            get { return _modemPorts; }
        }

        #endregion

        #region Public Methods / Methods and properties for interfaces

        /// <summary>
        ///   Gets the modem ports table.
        /// </summary>
        /// <value> The modem ports table. </value>
        public DataTable ModemPortsTable
        {
            get { return Tables["ModemPorts"]; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Uses the same three columns as the serial ports table.
        /// </summary>
        private void CreateTable()
        {
            _logger.Debug("Scanning detected serial ports for modems.");

            // Create and initializes the datable in the static dataset.
            var modemData = new DataTable("ModemPorts") {Locale = CultureInfo.InvariantCulture};

            modemData.Columns.Add("ComPort", typeof (int));
            modemData.Columns.Add("Server", typeof (string));
            modemData.Columns.Add("Available", typeof (bool));

            Tables.Add(modemData);
        }

        /// <summary>
        /// A single ModemStream is reused for every port, and its port, timeout and baud rate are
        /// reassigned on each pass. Each port without a modem costs up to the response timeout, so
        /// scan time grows with the number of ports.
        /// </summary>
        private void ScanForModems(Dictionary<string, short> availableSerialPorts)
        {
            _modemPorts = new Dictionary<string, short>();
            var modem = new ModemStream();

            // use a temp list so we dont enumerate the collection and modify it at the same time.
            var serialPorts = new Dictionary<string, short>(availableSerialPorts);
            foreach (var port in serialPorts.Values)
            {
                // set the modem stream's port properties
                modem.BasePort.Port = port;
                modem.ModemResponseTimeout = 2000;
                modem.BasePort.BaudRate = Baud.Rate_19200;

                _logger.DebugFormat("Checking for modem on port {0}.", port);

                // and check if it found a modem there...
                if (modem.PingModem())
                {
                    // create id and data
                    var id = "Modem on Com " + port.ToString(CultureInfo.InvariantCulture);
                    // Ports come from distinct "Com N" keys, so each id is unique and Add does not
                    // throw on a duplicate.
                    _modemPorts.Add(id, port);
                }
            }
        }

        /// <summary>
        /// Appends rows without clearing the table, so calling this twice duplicates every row.
        /// </summary>
        private void UpdateDataSet()
        {
            // add the values in _modemPorts to the datatable
            foreach (var port in _modemPorts.Values)
            {
                var newRow = Tables["ModemPorts"].NewRow();
                newRow["ComPort"] = port;
                // Records the local machine name, so rows from different machines can be told
                // apart.
                newRow["Server"] = Environment.MachineName;
                newRow["Available"] = true;

                Tables["ModemPorts"].Rows.Add(newRow);
            }
        }

        #endregion

        #region Data Members
        private Dictionary<string, short> _modemPorts;
        private readonly ILog _logger = LogManager.GetLogger(typeof (AvailableModemPorts));

        #endregion

    }
}
