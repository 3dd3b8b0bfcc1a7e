using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Gardaria.Games.WordHub
{
	/// <summary>
	/// Command over object-based delegates; a synchronous handler is wrapped into a completed task,
	/// so Execute can always be awaited.
	/// </summary>
	public abstract class DelegateCommandBase : ICommand
	{
		private readonly Func<object, Task> _executeMethod;
		private readonly Func<object, bool> _canExecuteMethod;

		protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
			: this(o => { executeMethod(o); return Task.CompletedTask; }, canExecuteMethod)
		{
		}

		protected DelegateCommandBase(Func<object, Task> executeMethod, Func<object, bool> canExecuteMethod)
		{
			_executeMethod = executeMethod;
			_canExecuteMethod = canExecuteMethod;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return _canExecuteMethod(parameter);
		}

		/// <summary>
		/// Runs the handler only when CanExecute allows it.
		/// </summary>
		public async Task Execute(object parameter)
		{
			if (CanExecute(parameter))
				await _executeMethod(parameter);
		}

		async void ICommand.Execute(object parameter)
		{
			await Execute(parameter);
		}
	}
}
