// Stand-in for Tormera.Common's event helpers (the maker's shared library, not served): the event
// argument types and the Raise extensions that the channels and settings use.
using System;
using log4net;

namespace Tormera.Common
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(string status)
        {
            Status = status;
        }

        public string Status { get; private set; }
    }

    public class SettingChangeEventArgs : EventArgs
    {
        public SettingChangeEventArgs(string name, object previousValue)
        {
            Name = name;
            PreviousValue = previousValue;
        }

        public string Name { get; private set; }
        public object PreviousValue { get; private set; }
    }

    public interface IStatusProvider
    {
        event EventHandler<StatusEventArgs> OnStatusUpdate;
    }

    public interface IRaisesChanged
    {
        event EventHandler<SettingChangeEventArgs> Changed;
    }

    public static class EventExtensions
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(EventExtensions));

        public static void Raise(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// With isolateSubscribers, a subscriber that throws is logged and the others still get
        /// the event.
        /// </summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T e, bool isolateSubscribers = false)
        {
            if (handler == null) return;
            if (!isolateSubscribers)
            {
                handler(sender, e);
                return;
            }
            foreach (EventHandler<T> subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, e);
                }
                catch (Exception ex)
                {
                    Logger.Error("Event subscriber threw; the other subscribers still get the event.", ex);
                }
            }
        }
    }
}
