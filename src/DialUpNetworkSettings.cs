using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml;
using log4net;
using Tormera.Common;
using Tormera.Communications;

namespace Tormera.Communications
{
    /// <summary>
    /// Settings for a dial up network channel.
    /// </summary>
    [QuixoteDisplay("CommStreams.dll", "Tormera.Communications.ModemSimpleInterface")]
    public class DialUpNetworkSettings : IChannelSettings
    {
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This object is owned by the running unit so should not be a high risk of resource leaks")]
        private ILog logger = LogManager.GetLogger(typeof(DialUpNetworkSettings));
        private int delayAfterClose = DefaultDelayAfterClose;

        public event EventHandler<SettingChangeEventArgs> Changed;

        /// <summary>
        /// Default value for <see cref="DelayAfterClose"/> if not set.
        /// </summary>
        public const int DefaultDelayAfterClose = 1000;

        /// <inheritdoc />
        public IChannelSettings Parse(string settings)
        {
            XmlDocument xmlSettings = new XmlDocument();

            try
            {
                // Wrapping in a root element lets the settings string be a bare list of sibling
                // elements, such as "<DelayAfterClose>500</DelayAfterClose>".
                xmlSettings.LoadXml("<root>" + settings + "</root>");

                foreach (XmlNode node in xmlSettings.ChildNodes[0].ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "DelayAfterClose":
                            logger.DebugFormat("Setting DelayAfterClose to {0}", node.InnerText);
                            // Writes the field directly, so Changed is not raised by Parse. A
                            // non-numeric value throws FormatException, which neither catch below
                            // handles.
                            delayAfterClose = int.Parse(node.InnerText);
                            break;
                        default:
                            logger.DebugFormat("Ignoring unknown setting type {0} with value {1}", node.Name, node.InnerText);
                            break;
                    }
                }
            }
            catch (ArgumentException ae)
            {
                logger.Debug("Caught argument exception during processing.", ae);
            }

            catch (XmlException xe)
            {
                logger.Debug("Caught XML exception during processing.", xe);
            }

            return this;
        }

        /// <inheritdoc />
        public string Description => DialUpNetworkConnectionText.TemporaryNetworkConnection;

        /// <inheritdoc />
        public bool CopySettingsFrom(object source)
        {
            // Throws NullReferenceException when source is null.
            logger.DebugFormat("Copy settings from {0}", source.GetType().FullName);

            // Accepts either a settings object or a connection whose Settings are dial-up
            // settings; any other source is ignored.
            DialUpNetworkSettings newSettings = source as DialUpNetworkSettings;
            if (newSettings == null)
            {
                if (source is DialUpNetworkConnection)
                {
                    newSettings = (source as DialUpNetworkConnection).Settings as DialUpNetworkSettings;
                }
            }

            if (newSettings != null)
            {
                // Goes through the property so listeners see a Changed event only when the value
                // differs.
                DelayAfterClose = newSettings.delayAfterClose;
            }

            // Returns false when nothing was copied.
            return newSettings != null;
        }

        /// <inheritdoc />
        public bool CopySettingsTo(object destination)
        {
            DialUpNetworkSettings destinationSettings = destination as DialUpNetworkSettings;
            if (destinationSettings == null)
            {
                if (destination is DialUpNetworkConnection)
                {
                    destinationSettings = (destination as DialUpNetworkConnection).Settings as DialUpNetworkSettings;
                }
            }

            // Delegates to the destination's CopySettingsFrom so change events fire on the
            // destination; unknown destinations are skipped and give false.
            destinationSettings?.CopySettingsFrom(this);

            return destinationSettings != null;
        }

        /// <summary>
        /// The delay, in milliseconds, to use after closing the connection.
        /// </summary>
        /// <remarks>Some modems seem to need a delay after disconnecting.  Undertch disconnects seem to work better with the modem
        /// if you wait a second before allowing another action.</remarks>
        [DefaultValue(DefaultDelayAfterClose)]
        public int DelayAfterClose
        {
            get
            {
                return delayAfterClose;
            }
            set
            {
                int previousValue = delayAfterClose;
                // Equal values raise no event; previousValue is captured before the write so the
                // event carries the old value.
                if (delayAfterClose != value)
                {
                    delayAfterClose = value;
                    RaiseChanged(nameof(DelayAfterClose), previousValue);
                }
            }
        }

        private void RaiseChanged(string name, object previousValue)
        {
            Changed?.Invoke(this, new SettingChangeEventArgs(name, previousValue));
        }

        /// <summary>
        /// Provides a display text for this settings instance.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, DialUpResource.ToStringFormat, DelayAfterClose);
        }
    }
}
