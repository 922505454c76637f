using System;

namespace FenneDex.Events.Interfaces
{
	/// <summary>
	/// Provides the time in either local or UTC time.
	/// </summary>
	/// <remarks>
	/// Abstracts getting the current time.  Primarily used for unit testing.
	/// </remarks>
	public interface ITimeProvider
	{
		/// <summary>
		/// Current local time.
		/// </summary>
		DateTime Now { get; }

		/// <summary>
		/// Current UTC time.
		/// </summary>
		DateTime UtcNow { get; }
	}
}
