/*
 * A command whose execution calls Action with the command parameter, e.g. the row to delete.
 */
using System;
using System.Windows.Input;

namespace GardeRio.Common.UI
{
    public class ViewAction<T> : ICommand
    {
        public Action<T> Action { get; set; }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Action((T)parameter);
        }
    }
}
