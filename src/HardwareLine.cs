/*
 * Serial control and status lines as single-bit flags, so that several lines can be combined in
 * one value.
 */
using System;

namespace Tormera.Communications
{
    [Flags]
    public enum HardwareLine
    {
        CD = 0x01,
        CTS = 0x02,
        RTS = 0x04,
        DTR = 0x08,
        DSR = 0x10,
        RI = 0x20
    }
}
