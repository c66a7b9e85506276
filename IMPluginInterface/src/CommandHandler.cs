/*
 * Wraps an Action as a WPF ICommand whose CanExecute answer is fixed at construction; Execute
 * ignores its parameter and just runs the action.
 */
using System;
using System.Windows.Input;

namespace IMPluginInterface
{
    /// <summary>
    /// ICommand that runs an action
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action action;
        private readonly bool canExecute;

        public CommandHandler(Action action, bool canExecute)
        {
            this.action = action;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Never raised, since canExecute cannot change after construction.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return canExecute;
        }

        public void Execute(object parameter)
        {
            action();
        }
    }
}
