/*
 * Lets one command type be both an ICommand and disposable.
 */
using System;
using System.Windows.Input;

namespace FenneDex.Interfaces
{
    public interface IRelayCommand : ICommand, IDisposable
    {
    }
}
