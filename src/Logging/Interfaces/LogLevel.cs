namespace FenneDex.Logging.Interfaces
{
	/// <summary>
	/// Specifies the relative levels of logging.  The system maintainers are expected to use this documentation
	/// to learn the context of the levels and use them accordingly.  System Administrators are expected to use
	/// this documentation to learn the context (also with the help of the user guide) so that they can select
	/// an appropriate logging level for their operations.  Not every log message uses this enum, in which case
	/// the messages are to be considered "Info" level messages for the purpose of filtering (see the on-disk
	/// configuration settings).
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Specifies an overall fatal error; this level of error prevents us from continuing operations.
		/// </summary>
		/// <remarks>
		/// Lost connection to database, a critical redundant device is offline, we have been unable to write critical
		/// data, and similar things that it is not safe to continue operations.
		/// </remarks>
		Fatal	= 1,

		/// <summary>
		/// Specifies an error that prevents an operation from performing its regular function (or the quality
		/// of the work product from the faulty operation is reduced).
		/// </summary>
		/// <remarks>
		/// One of our critical subsystems is faulty, such as a networking switch, however we can still continue
		/// operations protecting the patient (although monitoring capability will be more limited).  Other examples
		/// include our communication with a central station went down (so we have temporarily lost that capability),
		/// as opposed to a <see cref="Fatal"/> error when we might not even have the ability to send this message (indeed
		/// if we have a connection to a central station, the critical error can be sent upstream - this documentation
		/// is a guideline for your reference), indicating a cause of degraded functionality (such as some piece of data
		/// out of range).
		/// </remarks>
		Error	= 2,

		/// <summary>
		/// Specifies that an operation might be abnormal or out-of-range in some way, but we can likely proceed.
		/// </summary>
		/// <remarks>
		/// An example of a warning would be a low data backup space because of continuous recording, where we have
		/// notified the database team that they need a new location for data backup in preparation for the maximum
		/// site as per spec, in effect this is a warning before we transition to a situation with lower functionality
		/// (which will arise when we run out of backup space).  Another example might be running critically low on
		/// memory for an operation - this is a warning that we might not be able to continue in our current course
		/// of action we will be out of memory solon (we can just log an error, we just used all our memory).
		/// </remarks>
		Warning	= 3,

		/// <summary>
		/// Specifies a system diagnostic message that should generally be of interest to everyone.
		/// </summary>
		/// <remarks>
		/// An example of a notice would be an unexpected rate packet, indicating that a device is in the wrong mode
		/// or similar - why this might happen (and every individual case deserves further investigation to see if
		/// there is a bug or malfunction) the underlying software can detect this and while this indicates some
		/// trouble (a broken data pipe) we can normally continue operations from the software perspective.  Another
		/// example would be a device being unplugged from the system, which is generally not an error or warning
		/// level thing (although perhaps in practice it generally would be) but rather a notice so that the log
		/// shows an infrequent event.
		///
		/// Note that when there is doubt between Warning and Notice, category the problem more as to how it should
		/// be handled, if handled with urgency, that implies something more akin to a warning, if it can normally be
		/// handled then a notice is appropriate.
		/// </remarks>
		Notice	= 4,

		/// <summary>
		/// Specifies general informational messages.
		/// </summary>
		/// <remarks>
		/// An example of an info message would be software start-up, or the tracking of the changing packet
		/// rate of a given device.
		/// </remarks>
		Info	= 5,

		/// <summary>
		/// Specifies messages of interest for learning about system operation.
		/// </summary>
		/// <remarks>
		/// System maintainers often employ <see cref="Debug"/> level messages to assist in debugging the system, where the
		/// state machine entered a mode, for example, such that operators can generally find issues in the
		/// system and take appropriate action (where the problem arises in system maintainer code).  They
		/// might also is time-delimited beginning of operations, such as the beginning and end of backups,
		/// or similar maintenance operations.
		/// </remarks>
		Debug	= 6,

		/// <summary>
		/// Specifies verbose logging, typically of issues already encountered.
		/// </summary>
		/// <remarks>
		/// The maintainers of system might employ <see cref="Spam"/> at the final stages of debugging an issue for verbose
		/// messages, and the messages are often not well formatted (when they should (they, being us),
		/// be a debug message to remove the <see cref="Spam"/> once the developer is done with the debugging.
		/// From the highest level perspective, this can also be thought of as "Verbose".
		/// </remarks>
		Spam	= 7
	}
}
