using System;
using FenneDex.Events.Interfaces;

namespace FenneDex.Events
{
    /// <summary>
    /// Implements ITimeProvider with the system clock: Now gives local time and UtcNow gives UTC.
    /// </summary>
    public class RealTimeProvider : ITimeProvider
    {
        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }
    }
}
