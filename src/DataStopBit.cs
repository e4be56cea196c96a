/*
 * Stop bit counts, where each member's value equals its count of one or two.
 */
using System.ComponentModel;

namespace Tormera.Communications
{
    public enum DataStopBit
    {
        [Description("1")]
        StopBit_1 = 1,
        [Description("2")]
        StopBit_2 = 2
    }
}
