/*
 * Data bits per character, where each member's value equals its count of seven or eight.
 */
using System.ComponentModel;

namespace Tormera.Communications
{
    public enum DataBitValue
    {
        [Description("7")]
        Bits_7 = 7,
        [Description("8")]
        Bits_8 = 8
    }
}
