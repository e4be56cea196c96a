/*
 * Modem result codes with explicit values; Unknown is minus one, and no member takes the value
 * five.
 */
namespace Tormera.Communications
{
    public enum ModemResponse
    {
        Unknown = -1,
        Ok = 0,
        Connect = 1,
        Ring = 2,
        NoCarrier = 3,
        Error = 4,
        NoDialTone = 6,
        Busy = 7,
        NoAnswer = 8
    }
}
