/*
 * Event argument types for modem events: one carries a ModemResponse result code, one a
 * ModemState, and one a port change kind together with the serial port names. Each value is set
 * only by the constructor, and the array is stored as passed.
 */
using System;

namespace Tormera.Communications
{
    public class ModemResponseEventArgs : EventArgs
    {
        public ModemResponseEventArgs(ModemResponse response)
        {
            Response = response;
        }

        public ModemResponse Response { get; private set; }
    }

    public class ModemStateEventArgs : EventArgs
    {
        public ModemStateEventArgs(ModemState state)
        {
            State = state;
        }

        public ModemState State { get; private set; }
    }

    public class PortsChangedEventArgs : EventArgs
    {
        public PortsChangedEventArgs(PortChangeEventType eventType, string[] serialPorts)
        {
            EventType = eventType;
            SerialPorts = serialPorts;
        }

        public PortChangeEventType EventType { get; private set; }
        public string[] SerialPorts { get; private set; }
    }
}
