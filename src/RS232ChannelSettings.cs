/*
 * Holds a serial port's number and framing, and converts them to and from a run of sibling XML
 * elements. ToString writes the five elements in a fixed order, and Parse reads them back into
 * this same instance. The copy methods move all five values between two RS232ChannelSettings
 * objects, or to and from the settings held by an RS232Channel.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Tormera.Communications
{
    /// <summary>
    /// Settings of a serial channel: the COM port number and its framing.
    /// </summary>
    public class RS232ChannelSettings : IChannelSettings
    {
        /// <summary>
        /// The defaults are COM1 at Rate_9600, Bits_8, no parity and StopBit_1; Parse overwrites
        /// only the elements its input names.
        /// </summary>
        public RS232ChannelSettings()
        {
            Port = 1;
            BaudRate = Baud.Rate_9600;
            DataBits = DataBitValue.Bits_8;
            Parity = DataParity.None;
            StopBits = DataStopBit.StopBit_1;
        }

        /// <summary>
        /// The COM port number.
        /// </summary>
        public short Port { get; set; }
        public Baud BaudRate { get; set; }
        public DataBitValue DataBits { get; set; }
        public DataParity Parity { get; set; }
        public DataStopBit StopBits { get; set; }

        public string Description
        {
            // Formatted with the UI culture for display; for example, port 3 gives text starting
            // "COM3 ", followed by the integer value of BaudRate and "baud".
            get { return String.Format(CultureInfo.CurrentUICulture, "COM{0} {1} baud", Port, (int)BaudRate); }
        }

        /// <summary>
        /// Reads elements such as "&lt;ComPort&gt;5&lt;/ComPort&gt;"; missing ones keep their values.
        /// </summary>
        public IChannelSettings Parse(string settings)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, the document loads without fetching anything external.
            doc.XmlResolver = null;
            // The wrapper gives the sibling elements the single root that LoadXml requires. An
            // empty string parses to no children and changes nothing, while malformed text throws
            // XmlException.
            doc.LoadXml("<root>" + settings + "</root>");

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Unknown element names are skipped, and a repeated name ends with its last value.
                // Element names and enum text are case-sensitive.
                switch (node.Name)
                {
                    case "ComPort":
                        // Text outside the short range, such as 40000, throws OverflowException,
                        // and any elements before it stay applied.
                        Port = Int16.Parse(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "BaudRate":
                        BaudRate = (Baud)Enum.Parse(typeof(Baud), node.InnerText);
                        break;
                    case "DataBits":
                        DataBits = (DataBitValue)Enum.Parse(typeof(DataBitValue), node.InnerText);
                        break;
                    case "Parity":
                        Parity = (DataParity)Enum.Parse(typeof(DataParity), node.InnerText);
                        break;
                    case "StopBits":
                        StopBits = (DataStopBit)Enum.Parse(typeof(DataStopBit), node.InnerText);
                        break;
                }
            }
            return this;
        }

        public override string ToString()
        {
            StringBuilder serialized = new StringBuilder();
            // Invariant culture keeps the number plain, and enums format as their names; the
            // defaults, for example, start "<ComPort>1</ComPort><BaudRate>Rate_9600</BaudRate>".
            serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "ComPort", Port);
            serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "BaudRate", BaudRate);
            serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "DataBits", DataBits);
            serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "Parity", Parity);
            serialized.AppendFormat(CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", "StopBits", StopBits);
            return serialized.ToString();
        }

        /// <summary>
        /// Copies from RS232ChannelSettings or from the settings of an RS232Channel.
        /// </summary>
        public bool CopySettingsFrom(object source)
        {
            var channel = source as RS232Channel;
            // Any other object, or an RS232Channel built with null settings, yields null; the
            // method then returns false with nothing copied.
            var settings = channel != null ? channel.Settings as RS232ChannelSettings : source as RS232ChannelSettings;
            if (settings != null)
            {
                Port = settings.Port;
                BaudRate = settings.BaudRate;
                DataBits = settings.DataBits;
                Parity = settings.Parity;
                StopBits = settings.StopBits;
            }
            return settings != null;
        }

        public bool CopySettingsTo(object destination)
        {
            var channel = destination as RS232Channel;
            var settings = channel != null ? channel.Settings as RS232ChannelSettings : destination as RS232ChannelSettings;
            if (settings != null)
            {
                // Delegating to the destination's CopySettingsFrom makes both directions copy the
                // same five values.
                settings.CopySettingsFrom(this);
            }
            return settings != null;
        }
    }
}
