using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// An <see cref="ICommand"/> whose delegates do not take any parameters for <see cref="Execute()"/> and <see cref="CanExecute()"/>.
/// </summary>
/// <seealso cref="ICommand" />
/// <remarks>
/// DelegateCommand is used when you want to have a command that does not take a parameter.
/// It is up to the object using the command to know what to pass in.
/// </remarks>
/// <example>
/// public DelegateCommand SubmitCommand { get; private set; }
/// public MyClass()
/// {
///     this.SubmitCommand = new DelegateCommand(Submit, CanSubmit);
/// }
///
/// private void Submit()
/// {
///     //Submit the data.
/// }
///
/// private bool CanSubmit()
/// {
///     return this.IsValid;  //Return the validation state
/// }
/// </example>
public class DelegateCommand : ICommand
{
    /// <summary>
    /// Never null; the constructor rejects a null delegate.
    /// </summary>
    private readonly Action _execute;
    /// <summary>
    /// May be null, meaning the command can always execute.
    /// </summary>
    private readonly Func<bool> _canExecute;

    /// <summary>
    /// Initializes a new instance of <see cref="DelegateCommand"/>.
    /// </summary>
    /// <param name="execute">Delegate to execute when Execute is called on the command.</param>
    public DelegateCommand(Action execute)
        : this(execute, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="DelegateCommand"/>.
    /// </summary>
    /// <param name="execute">Delegate to execute when Execute is called on the command.</param>
    /// <param name="canExecute">Delegate to execute when CanExecute is called on the command. This can be null.</param>
    /// <exception cref="ArgumentNullException">When <paramref name="execute"/> is <see langword="null" />.</exception>
    public DelegateCommand(Action execute, Func<bool> canExecute)
    {
        if (execute == null)
            throw new ArgumentNullException(nameof(execute));

        _execute = execute;
        _canExecute = canExecute;
    }

    /// <summary>
    /// Occurs when changes occur that affect whether the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Determines if the command can be executed. The parameter is ignored.
    /// </summary>
    public bool CanExecute(object parameter)
    {
        // The object parameter is discarded; both ICommand entry points route to the parameterless
        // overloads.
        return CanExecute();
    }

    /// <summary>
    /// Executes the command.
    /// </summary>
    public void Execute(object parameter)
    {
        // Does not consult CanExecute first; callers that need the guard must check it themselves.
        Execute();
    }

    /// <summary>
    /// Determines if the command can be executed.
    /// </summary>
    /// <returns>True if the command can be executed.</returns>
    public bool CanExecute()
    {
        // A missing can-execute delegate yields true.
        return _canExecute?.Invoke() ?? true;
    }

    /// <summary>
    /// Executes the command and invokes the <see cref="Action"/> provided during construction.
    /// </summary>
    public void Execute()
    {
        // Exceptions from the delegate propagate to the caller.
        _execute();
    }

    /// <summary>
    /// Raises <see cref="ICommand.CanExecuteChanged"/> so every
    /// command invoker can requery <see cref="ICommand.CanExecute"/> to check if the
    /// command can execute.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Accepts a property expression for fluent configuration; no property observation is performed.
    /// </summary>
    /// <typeparam name="T">The object type containing the property specified in the expression.</typeparam>
    /// <param name="propertyExpression">The property expression. Example: ObservesProperty(() => PropertyName).</param>
    /// <returns>The current instance of DelegateCommand</returns>
    public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
    {
        // Returns the same instance without reading the expression, so chaining compiles but
        // CanExecuteChanged is raised only by explicit RaiseCanExecuteChanged calls.
        return this;
    }

    /// <summary>
    /// Accepts a can-execute expression for fluent configuration; the expression is not evaluated or observed.
    /// </summary>
    /// <param name="canExecuteExpression">The property expression. Example: ObservesCanExecute(() => PropertyName).</param>
    /// <returns>The current instance of DelegateCommand.</returns>
    public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
    {
        // The expression is ignored; the can-execute result still comes only from the delegate
        // passed to the constructor.
        return this;
    }
}
