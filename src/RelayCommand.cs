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
        private readonly List<EventHandler> canExecuteSubscribers = new List<EventHandler>();

        public RelayCommand(Action<object> execute) : this(execute, null) { }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // execute is required; canExecute may be null.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                // Handlers are recorded so Dispose can unsubscribe every one from the global
                // RequerySuggested event.
                canExecuteSubscribers.Add(value);
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
        public void Execute(object parameter) => execute(parameter);

        public void Dispose()
        {
            // Each recorded handler goes through the remove accessor above, which detaches it from
            // CommandManager.
            canExecuteSubscribers.ForEach(h => CanExecuteChanged -= h);
            canExecuteSubscribers.Clear();
        }

    }
}
