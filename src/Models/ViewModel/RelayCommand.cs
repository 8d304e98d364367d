/*
 * Adapts a pair of delegates to ICommand. Execute calls the required action, CanExecute calls the
 * optional predicate, and re-query notification comes from WPF's CommandManager.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace DaliGatewayConfiguration.Models.ViewModel
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Checking here makes a missing action fail at construction rather than at the first
            // Execute.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate, the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Subscribers are attached to CommandManager.RequerySuggested, so the command never raises
        /// this event itself. WPF raises it, and CommandManager.InvalidateRequerySuggested forces
        /// it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
