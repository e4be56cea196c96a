/*
 * Handler signature that pairs a sender object with ModemStateEventArgs for modem state
 * notifications.
 */
using Tormera.Communications;

namespace Tormera.Communications
{
    public delegate void ModemStateChangedEventHandler(object sender, ModemStateEventArgs e);
}
