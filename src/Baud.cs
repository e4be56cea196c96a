/*
 * Lists the serial line speeds on offer; each member's numeric value equals its rate in bits per
 * second, and its Description attribute holds the same number as text.
 */
using System.ComponentModel;

namespace Tormera.Communications
{
    public enum Baud
    {
        [Description("1200")]
        Rate_1200 = 1200,
        [Description("2400")]
        Rate_2400 = 2400,
        [Description("4800")]
        Rate_4800 = 4800,
        [Description("9600")]
        Rate_9600 = 9600,
        [Description("14400")]
        Rate_14400 = 14400,
        [Description("19200")]
        Rate_19200 = 19200,
        [Description("38400")]
        Rate_38400 = 38400,
        [Description("57600")]
        Rate_57600 = 57600,
        [Description("115200")]
        Rate_115200 = 115200
    }
}
