using System;

namespace FenneDex.Logging.Interfaces
{
	/// <summary>
	/// An object that receives log information.
	/// </summary>
	public interface ILogTarget
	{
		/// <summary>
		/// Write the log information.
		/// </summary>
		/// <remarks>
		/// This may be called on any thread.  All synchronization of
		/// shared data must happen in the ILogTarget.
		/// </remarks>
		/// <param name="time">The UTC time the log message occurred</param>
		/// <param name="name">The name of the component doing the logging</param>
		/// <param name="level">The log level</param>
		/// <param name="id">The id or error code where this message occurred</param>
		/// <param name="message">The log message</param>
		void Write(DateTime time, string name, LogLevel level, int id, string message);
	}
}
