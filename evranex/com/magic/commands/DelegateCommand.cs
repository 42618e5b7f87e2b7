using System;
using System.Windows.Input;

namespace evranex.com.magic.commands
{
    /// <summary>
    /// A command that runs an Action and asks a Func&lt;bool&gt; whether it may run. The view
    /// models never raise CanExecuteChanged themselves (LoginVM only changes _bAllowLogin), so the
    /// handlers are hooked to CommandManager.RequerySuggested and WPF asks CanExecute again.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _objExecute;
        private readonly Func<bool> _objCanExecute;

        /// <summary>
        /// Without a canExecute function the command can always run.
        /// </summary>
        public DelegateCommand(Action objExecute, Func<bool> objCanExecute = null)
        {
            _objExecute = objExecute;
            _objCanExecute = objCanExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _objCanExecute == null || _objCanExecute();
        }

        /// <summary>
        /// Runs the action whether or not CanExecute allows it; WPF checks CanExecute first.
        /// </summary>
        public void Execute(object parameter)
        {
            _objExecute();
        }
    }
}
