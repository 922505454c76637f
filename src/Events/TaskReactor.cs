/*
 * Runs actions as tasks on the TaskScheduler given at construction, either at once or after a
 * delay, with optional cancellation. It is an IReactor that EventNotifier can hand handler calls
 * to. Its time provider is always the system clock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenneDex.Events.Interfaces;

namespace FenneDex.Events
{
    public class TaskReactor : IReactor
    {
        readonly TaskScheduler taskScheduler;
        readonly ITimeProvider timeProvider;

        public TaskReactor(TaskScheduler taskScheduler)
        {
            this.taskScheduler = taskScheduler;
            this.timeProvider = new RealTimeProvider();
        }

        public void Schedule(Action action)
        {
            // The task is started but not returned, so an exception from the action stays inside
            // the task and never reaches the caller.
            Task task = new Task(action);
            task.Start(taskScheduler);
        }

        public void Schedule(Action action, CancellationToken cancelToken)
        {
            // If the token is already cancelled when the task starts, the action never runs.
            Task task = new Task(action, cancelToken);
            task.Start(taskScheduler);
        }

        public void Schedule(Action action, TimeSpan delay)
        {
            // The delay itself needs no scheduler; only the continuation that runs the action uses
            // taskScheduler.
            Task
                .Delay(delay)
                .ContinueWith(_ => action(), taskScheduler);
        }

        public void Schedule(Action action, TimeSpan delay, CancellationToken cancelToken)
        {
            // Cancelling during the delay also cancels the continuation, because it shares the
            // token, so the action does not run.
            Task
                .Delay(delay, cancelToken)
                .ContinueWith(_ => action(), cancelToken, TaskContinuationOptions.None, taskScheduler);
        }

        public Task Delay(TimeSpan delay)
        {
            // Returns a plain delay; this call does not involve the scheduler.
            return Task.Delay(delay);
        }

        public Task Delay(TimeSpan delay, CancellationToken cancelToken)
        {
            return Task.Delay(delay, cancelToken);
        }

        public ITimeProvider TimeProvider
        {
            get { return timeProvider; }
        }

        public TaskScheduler TaskScheduler
        {
            get { return taskScheduler; }
        }
    }
}
