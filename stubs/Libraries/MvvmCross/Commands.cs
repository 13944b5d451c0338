// Stands in for MvvmCross.Commands: commands wrapping an action.
using System;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    /// <summary>A command that can run without a parameter.</summary>
    public interface IMvxCommand : ICommand
    {
        void Execute();
        bool CanExecute();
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

        public bool CanExecute() => true;

        public bool CanExecute(object parameter) => true;

        public void Execute() => _execute();

        public void Execute(object parameter) => _execute();
    }

    /// <summary>Runs an action on the item given.</summary>
    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute() => true;

        public bool CanExecute(object parameter) => true;

        public void Execute() => _execute(default(T));

        public void Execute(T parameter) => _execute(parameter);

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
