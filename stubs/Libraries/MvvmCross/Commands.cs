// Stands in for MvvmCross.Commands: commands wrapping an action.
using System;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    /// <summary>A command that can run without a parameter.</summary>
    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    /// <summary>Runs an action.</summary>
    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute() => _execute();

        public void Execute(object parameter) => _execute();
    }

    /// <summary>Runs an action on the item given.</summary>
    public class MvxCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _execute(parameter);

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
