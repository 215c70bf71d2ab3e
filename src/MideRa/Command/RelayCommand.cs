/*
 * Wraps a parameterless action and an optional enabled-check as a WPF ICommand, and both
 * CanExecute and Execute ignore the command parameter. When a check is given, each
 * CanExecuteChanged subscriber is hooked to CommandManager.RequerySuggested and also to a private
 * handler list. The UI is then re-queried either when WPF raises its own cue or when
 * OnCanExecuteChanged is called.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace MideRa.Command
{
	#region RelayCommand Class

	class RelayCommand : ICommand
	{
		#region Fields

		readonly Action _execute;
		readonly Func<bool> _canExecute;
		EventHandler eventHandler;
		#endregion

		#region Constructors

		public RelayCommand(Action execute) : this(execute, null)
        {
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
        {
			if (execute == null)
				throw new ArgumentNullException("execute");
			_execute = execute;
			_canExecute = canExecute;
		}

		#endregion

		#region ICommand Members

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
        {
			// With no check supplied, the command always reports enabled.
			return _canExecute == null || _canExecute();
		}

		public void OnCanExecuteChanged()
		{
			if (eventHandler != null)
				eventHandler(this, null);
		}

		public event EventHandler CanExecuteChanged
        {
			add 
			{
                // Without a check, handlers are not stored, so neither event source ever calls
                // them.
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
					eventHandler += value;
				}
			}
			remove 
			{
                if (_canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
					eventHandler -= value;
				}
			}
		}

		public void Execute(object parameter)
        {
			_execute();
        }
		#endregion
    }
	#endregion
}
