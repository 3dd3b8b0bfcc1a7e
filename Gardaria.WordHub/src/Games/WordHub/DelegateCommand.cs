using System;
using System.Threading.Tasks;

namespace Gardaria.Games.WordHub
{
	/// <summary>
	/// The typed delegates are wrapped into object-based ones for the base class. The parameter is
	/// cast to T, so a mismatched type, or null with a value-type T, throws.
	/// </summary>
	public class DelegateCommand<T>:DelegateCommandBase
	{
		/// <summary>
		/// With no predicate given, the command can always execute.
		/// </summary>
		public DelegateCommand (Action<T> executeMethod) : this (executeMethod, (o) => true)
		{
		}
		/// <summary>
		/// Constructs an instance of <see cref="DelegateCommand{T}"/>, specifying the type
		/// of the parameter passed in as a generic type.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
		public DelegateCommand(Action<T> executeMethod, Func<T,bool> canExecuteMethod)
			: base(
				  o => executeMethod((T)o),
				  o => canExecuteMethod((T)o))
		{
			// Both delegates are required; either one being null throws ArgumentNullException.
			if (executeMethod == null || canExecuteMethod == null)
				throw new ArgumentNullException("executeMethod");
		}
		/// <summary>
		/// Creates a new command with the specified handler function for whether the command can execute.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <returns></returns>
		/// <remarks><see cref="CanExecute"/> will always return true.</remarks>
		public static DelegateCommand<T> FromAsyncHandler(Func<T, Task> executeMethod)
		{
			// A Func<T, Task> binds to the private task-returning constructor, so the base
			// receives the handler's task rather than a discarded one.
			return new DelegateCommand<T>(executeMethod);
		}
		/// <summary>
		/// Creates a new command with the specified handler function for whether the command can execute as well as the handler
		/// function for execution.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
		/// <returns></returns>
		public static DelegateCommand<T> FromAsyncHandler(Func<T,Task> executeMethod, Func<T, bool> canExecuteMethod)
		{
			return new DelegateCommand<T>(executeMethod, canExecuteMethod);
		}

		/// <summary>
		/// Determines if the
		/// command can execute by invoked the <see cref="Func{T,bool}"/> provided in the constructor.
		/// </summary>
		/// <param name="parameter">Data used by the command to determine if it can execute.</param>
		/// <returns>
		/// <see langword="true"/> if this command can be executed; otherwise, <see langword="false"/>.
		/// </returns>
		public bool CanExecute(T parameter)
		{
			// The cast to object is needed to reach the base overload; without it this call would
			// pick this method again and recurse.
			return CanExecute((object)parameter);
		}

		/// <summary>
		/// Executes the command, by invoked the <see cref="Action{T}"/> provided in the constructor
		/// </summary>
		/// <param name="parameter">Data used by the command.</param>
		/// <remarks>
		/// The command will only execute if the command can be executed.  See <see cref="CanExecute(T)" />.
		/// </remarks>
		public async Task Execute(T parameter)
		{
			// The cast to object is needed for the same reason: it reaches the base Execute
			// instead of calling itself.
			await Execute((object)parameter);
		}

		private DelegateCommand(Func<T, Task> executeMethod) : this (executeMethod, (o) => true)
		{
		}
		/// <summary>
		/// Constructs an instance of <see cref="DelegateCommand{T}"/>, specifying the type
		/// of the parameter passed in as a generic type.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
		private DelegateCommand(Func<T, Task> executeMethod, Func<T,bool> canExecuteMethod)
			: base(
				  (o) => executeMethod((T)o),
				  o => canExecuteMethod((T)o))
		{
			// Both delegates are required, as in the public constructor.
			if (executeMethod == null || canExecuteMethod == null)
				throw new ArgumentNullException("executeMethod");
		}

	}
	/// <summary>
	/// An <see cref="DelegateCommandBase"/> whose delegate does not take any parameters for its execution logic.
	/// </summary>
	public class DelegateCommand : DelegateCommandBase
	{
		/// <summary>
		/// Without a predicate, the command can always execute.
		/// </summary>
		public DelegateCommand (Action executeMethod) : this (executeMethod, () => true)
		{
		}

		/// <summary>
		/// Constructor for the <see cref="DelegateCommand" /> class, where all execution logic is shared among all instances of the command.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
		public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
			: base(
				  o => executeMethod(),
				  o => canExecuteMethod())
		{
			// Both delegates are required; either one being null throws ArgumentNullException.
			if (executeMethod == null || canExecuteMethod == null)
				throw new ArgumentNullException("executeMethod");
		}

		/// <summary>
		/// Creates a new command that can always execute.
		/// </summary>
		/// <param name="executeMethod">The execution logic.</param>
		/// <returns></returns>
		/// <remarks><see cref="CanExecute"/> will always return true.</remarks>
		public static DelegateCommand FromAsyncHandler(Func<Task> executeMethod)
		{
			// A Func<Task> binds to the private task-returning constructor, so the base receives
			// the handler's task.
			return new DelegateCommand(executeMethod);
		}

		/// <summary>
		/// Creates a new command with the specified execution and conditional execution logic.
		/// </summary>
		/// <param name="executeMethod">The execution logic.</param>
		/// <param name="canExecuteMethod">The execution status logic.</param>
		/// <returns></returns>
		public static DelegateCommand FromAsyncHandler(Func<Task> executeMethod, Func<bool> canExecuteMethod)
		{
			return new DelegateCommand(executeMethod, canExecuteMethod);
		}

		/// <summary>
		/// Executes the command and invokes the EexecuteMethod provided during construction.
		/// </summary>
		public async Task Execute()
		{
			// Null is passed only to reach the base overload; the wrapped delegate ignores its
			// argument.
			await Execute(null);
		}

		/// <summary>
		/// Determines if the command can execute by invoked the CanExecuteMethod delegate passed during construction.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if this command can be executed; otherwise, <see langword="false"/>.
		/// </returns>
		public bool CanExecute()
		{
			// Null reaches the base overload; the predicate ignores it.
			return CanExecute(null);
		}

		/// <summary>
		/// Constructor for the <see cref="DelegateCommand" /> class, where all execution logic is shared among all instances of the command.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <remarks><see cref="CanExecute"/> will always return true.</remarks>
		private DelegateCommand(Func<Task> executeMethod) : this (executeMethod, () => true)
		{
		}

		/// <summary>
		/// Constructor for the <see cref="DelegateCommand" /> class, where all execution logic is shared among all instances of the command.
		/// </summary>
		/// <param name="executeMethod">Delegate to execute when Execute is called on the command.  This can be null to just hook up a CanExecute delegate.</param>
		/// <param name="canExecuteMethod">Delegate to execute when CanExecute is called on the command.</param>
		private DelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod)
			: base(
				  (o) => executeMethod(),
				  o => canExecuteMethod())
		{
			// Both delegates are required here as well.
			if (executeMethod == null || canExecuteMethod == null)
				throw new ArgumentNullException("executeMethod");
		}
	}
}
