using System;
using System.Threading;
using System.Threading.Tasks;

namespace FenneDex.Events.Interfaces
{
	/// <summary>
	/// Abstracts marshalling of calls back to the UI thread.
	/// </summary>
	public interface IReactor
	{
		/// <summary>
		/// Invoke an action on the UI thread.
		/// </summary>
		/// <param name="action">The <see cref="System.Action"/> to invoke</param>
		void Schedule(Action action);

		/// <summary>
		/// Invoke an action on the UI thread.
		/// </summary>
		/// <param name="action">The <see cref="System.Action"/> to invoke</param>
		/// <param name="cancelToken">The <see cref="System.Threading.CancellationToken"/> to abort the request</param>
		void Schedule(Action action, CancellationToken cancelToken);

		/// <summary>
		/// Invoke an action on the UI thread after a delay.
		/// </summary>
		/// <param name="action">The <see cref="System.Action"/> to invoke</param>
		/// <param name="delay">The delay</param>
		void Schedule(Action action, TimeSpan delay);

		/// <summary>
		/// Invoke an action on the UI thread after a delay.
		/// </summary>
		/// <param name="action">The <see cref="System.Action"/> to invoke</param>
		/// <param name="delay">The delay</param>
		/// <param name="cancelToken">The <see cref="System.Threading.CancellationToken"/> to abort the request</param>
		void Schedule(Action action, TimeSpan delay, CancellationToken cancelToken);

		/// <summary>
		/// Creates a task that will complete after a time delay on the UI thread.
		/// </summary>
		/// <param name="delay">The delay</param>
		/// <returns>The <see cref="System.Threading.Tasks.Task"/> that represents the time delay</returns>
		Task Delay(TimeSpan delay);

		/// <summary>
		/// Creates a task that will complete after a time delay on the UI thread
		/// </summary>
		/// <param name="delay">The delay</param>
		/// <param name="cancelToken">The <see cref="System.Threading.CancellationToken"/> to abort the request</param>
		/// <returns>The <see cref="System.Threading.Tasks.Task"/> that represents the time delay</returns>
		Task Delay(TimeSpan delay, CancellationToken cancelToken);

		/// <summary>
		/// The time provider used by the reactor.
		/// </summary>
		ITimeProvider TimeProvider { get; }

		/// <summary>
		/// The task scheduler used by the reactor.
		/// </summary>
		TaskScheduler TaskScheduler { get; }
	}
}
