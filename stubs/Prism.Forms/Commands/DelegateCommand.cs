// Stand-in for Prism.Forms/Prism.Unity.Forms, written from the app's callers in src.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>An ICommand that runs an action; it can always execute.</summary>
    public class DelegateCommand : ICommand
    {
        readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => executeMethod();
    }

    /// <summary>An ICommand that runs an action with the command parameter as T.</summary>
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => executeMethod(parameter == null ? default : (T)parameter);
    }
}
