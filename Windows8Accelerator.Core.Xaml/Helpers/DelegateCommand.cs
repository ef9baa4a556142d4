using System;
using System.Windows.Input;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    /// <summary>
    /// Command that can always execute and runs the given action with the command parameter.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _Action;

        public DelegateCommand(Action<object> action)
        {
            _Action = action;
        }

        // CanExecute never changes, so handlers are not kept.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _Action(parameter);
        }
    }
}
