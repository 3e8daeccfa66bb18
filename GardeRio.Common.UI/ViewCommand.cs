/*
 * A command that carries a TE: executing it raises Executed with the command parameter as a TE.
 * System.Windows.Input.ICommand is part of .NET itself, so no WPF is needed here.
 */
using System;
using System.Windows.Input;

namespace GardeRio.Common.UI
{
    public class ViewCommand<TE> : ICommand
    {
        public event Action<TE> Executed;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (Executed != null)
                Executed((TE)parameter);
        }
    }
}
