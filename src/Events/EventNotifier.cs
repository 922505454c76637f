using System;
using FenneDex.Events.Interfaces;

namespace FenneDex.Events
{
    /// <summary>
    /// Raises an event with no subscribers as a no-op: a null handler is skipped.
    /// </summary>
    public static class EventNotifier
    {
        public static void NotifyEvent(object sender, EventHandler eventHandler)
        {
            NotifyEvent(null, sender, eventHandler, EventArgs.Empty);
        }

        public static void NotifyEvent(IReactor reactor, object sender, EventHandler eventHandler, EventArgs eventArgs)
        {
            EventHandler handler = eventHandler;
            // Null args become EventArgs.Empty, so handlers never receive null.
            EventArgs args = eventArgs ?? EventArgs.Empty;
            if (handler != null)
            {
                // With a reactor, the handler runs later through reactor.Schedule. Without one, it
                // runs synchronously on the caller's thread.
                if (reactor != null)
                {
                    reactor.Schedule(() => handler.Invoke(sender, args));
                }
                else
                {
                    handler.Invoke(sender, args);
                }
            }
        }

        public static void NotifyEvent<T>(IReactor reactor, object sender, EventHandler<T> eventHandler, T eventArg)
        {
            EventHandler<T> handler = eventHandler;
            if (handler != null)
            {
                if (reactor != null)
                {
                    reactor.Schedule(() => handler.Invoke(sender, eventArg));
                }
                else
                {
                    handler.Invoke(sender, eventArg);
                }
            }
        }

        /// <summary>
        /// This overload always invokes synchronously on the caller's thread.
        /// </summary>
        public static void NotifyEvent<T>(object sender, EventHandler<T> eventHandler, T eventArg)
        {
            EventHandler<T> handler = eventHandler;
            if (handler != null)
            {
                handler.Invoke(sender, eventArg);
            }
        }
    }
}
