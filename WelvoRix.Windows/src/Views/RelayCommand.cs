/*
 * Wraps a parameterless Action as a WPF ICommand that always reports it can run and invokes the
 * action on every Execute.
 */
using System;
using System.Windows.Input;

namespace WelvoRix.Windows.Views
{
    public class RelayCommand : ICommand
    {
        private Action mAction;

        // needed for the interface but never used;
        public event EventHandler CanExecuteChanged = (sender, e) => { };

        public RelayCommand(Action action)
        {
            mAction = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter; a null action fails only here.
        /// </summary>
        public void Execute(object parameter)
        {
            mAction();
        }
    }
}
