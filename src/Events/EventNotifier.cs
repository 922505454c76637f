/*
 * Raises an event delegate only if it has subscribers. The delegate runs directly on the calling
 * thread or, when an IReactor is given, is passed to the reactor's Schedule. The non-generic form
 * replaces null EventArgs with EventArgs.Empty, while the generic forms pass their argument as
 * given.
 */
using System;
using FenneDex.Events.Interfaces;

namespace FenneDex.Events
{
    public static class EventNotifier
    {
        public static void NotifyEvent(object sender, EventHandler eventHandler)
        {
            // Calls the reactor overload with no reactor, so handlers run synchronously.
            NotifyEvent(null, sender, eventHandler, EventArgs.Empty);
        }

        public static void NotifyEvent(IReactor reactor, object sender, EventHandler eventHandler, EventArgs eventArgs)
        {
            EventArgs args = eventArgs ?? EventArgs.Empty;
            if (eventHandler != null)
            {
                if (reactor != null)
                {
                    // Delegates are immutable, so the scheduled call uses the subscriber list as
                    // it was at this call; subscribers added later are not invoked.
                    reactor.Schedule(() => eventHandler.Invoke(sender, args));
                }
                else
                {
                    eventHandler.Invoke(sender, args);
                }
            }
        }

        public static void NotifyEvent<T>(IReactor reactor, object sender, EventHandler<T> eventHandler, T eventArg)
        {
            if (eventHandler != null)
            {
                if (reactor != null)
                {
                    reactor.Schedule(() => eventHandler.Invoke(sender, eventArg));
                }
                else
                {
                    eventHandler.Invoke(sender, eventArg);
                }
            }
        }

        public static void NotifyEvent<T>(object sender, EventHandler<T> eventHandler, T eventArg)
        {
            if (eventHandler != null)
            {
                eventHandler.Invoke(sender, eventArg);
            }
        }
    }
}
