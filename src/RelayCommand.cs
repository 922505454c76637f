/*
 * Wraps an action and an optional predicate as a WPF command. CanExecuteChanged subscriptions are
 * forwarded to CommandManager.RequerySuggested and also recorded, so Dispose can detach every
 * handler still attached.
 */
using FenneDex.Interfaces;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Diagnostics;

namespace FenneDex
{
    public class RelayCommand : IRelayCommand
    {
        private readonly Predicate<object> canExecute;
        private readonly Action<object> execute;
        /// <summary>
        /// Mirrors the handlers added to CommandManager, so Dispose can remove those the caller
        /// never unsubscribed.
        /// </summary>
        private readonly List<EventHandler> canExecuteSubscribers = new List<EventHandler>();

        public RelayCommand(Action<object> execute) : this(execute, null) { }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// With no predicate, CanExecute returns true for any parameter.
        /// </summary>
        [DebuggerStepThrough]
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                canExecuteSubscribers.Add(value);
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                canExecuteSubscribers.Remove(value);
            }
        }
        public void Execute(object parameter) => execute(parameter);

        public void Dispose()
        {
            // Each handler still recorded is detached from CommandManager.
            canExecuteSubscribers.ForEach(h => CommandManager.RequerySuggested -= h);
            // Clearing the list stops a second Dispose from unsubscribing the same handlers again.
            canExecuteSubscribers.Clear();
        }

    }
}
