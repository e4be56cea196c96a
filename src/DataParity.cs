/*
 * Parity choices numbered implicitly from zero in declared order; each Description holds a dotted
 * text key rather than a number.
 */
using System.ComponentModel;

namespace Tormera.Communications
{
    public enum DataParity
    {
        [Description("Parity.None")]
        None,
        [Description("Parity.Odd")]
        Odd,
        [Description("Parity.Even")]
        Even,
        [Description("Parity.Mark")]
        Mark
    }
}
