/*
 * Modem states numbered implicitly from zero in declared order, so inserting a member shifts the
 * value of every later state.
 */
namespace Tormera.Communications
{
    public enum ModemState
    {
        Idle,
        Initializing,
        Dialing,
        Connected,
        Disconnecting,
        Ringing,
        Error,
        NoDialtone,
        NoAnswer,
        Busy,
        LineDropped,
        AnsweringCall,
        DialupTimeout,
        InactivityTimeout
    }
}
