using System;
using Tormera.Common;

namespace Tormera.Communications
{
    /// <summary>
    /// Events around opening and closing a connection.
    /// </summary>
    public interface IConnectable
    {
        event EventHandler BeforeOpen;
        event EventHandler AfterOpen;
        event EventHandler BeforeClose;
        event EventHandler AfterClose;
        event EventHandler<EventArgs<ChannelState>> ConnectionStateChanged;
    }
}
