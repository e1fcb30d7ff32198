using System;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// An <see cref="ICommand"/> whose delegates can be attached for <see cref="Execute"/> and <see cref="CanExecute"/>.
/// </summary>
/// <typeparam name="T">
/// The type of the command's parameter.
/// A parameter passed as <see cref="object"/> that is not of type <typeparamref name="T"/> and cannot be
/// converted to it is replaced by the default value of <typeparamref name="T"/>.
/// </typeparam>
/// <remarks>
/// DelegateCommand is the same as DelegateCommand&lt;T&gt;, however it does not require to pass the Generic Type to DelegateCommand.
/// </remarks>
/// <example>
/// public DelegateCommand&lt;Customer&gt; SubmitCommand { get; }
/// public MyClass()
/// {
///     SubmitCommand = new DelegateCommand&lt;Customer&gt;(Submit, CanSubmit);
/// }
///
/// private void Submit(Customer customer)
/// {
///     //Submit the customer.
/// }
///
/// private bool CanSubmit(Customer customer)
/// {
///     return customer != null &amp;&amp; customer.IsValid;
/// }
/// </example>
public class DelegateCommand<T> : ICommand
{
    /// <summary>
    /// Never null; checked in the constructor.
    /// </summary>
    private readonly Action<T> _execute;
    /// <summary>
    /// Null means every parameter, including default(T), is accepted.
    /// </summary>
    private readonly Func<T, bool> _canExecute;

    /// <summary>
    /// Creates a new command.
    /// </summary>
    /// <param name="execute">The execution logic.</param>
    /// <remarks>
    /// <see cref="ICommand.CanExecute"/> will always return true.
    /// </remarks>
    public DelegateCommand(Action<T> execute)
        : this(execute, null)
    {
    }

    /// <summary>
    /// Creates a new command with conditional execution.
    /// </summary>
    /// <param name="execute">The execution logic.</param>
    /// <param name="canExecute">The execution status logic.</param>
    /// <exception cref="ArgumentNullException">When <paramref name="execute"/> is <see langword="null" />.</exception>
    public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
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
    /// Determines if the command can be executed with the parameter converted to <typeparamref name="T"/>.
    /// </summary>
    public bool CanExecute(object parameter)
    {
        // The object goes through Cast first, so an unconvertible value reaches the delegate as
        // default(T) instead of throwing.
        return CanExecute(Cast(parameter));
    }

    /// <summary>
    /// Executes the command and invokes the <see cref="Action"/> provided during construction.
    /// </summary>
    /// <param name="parameter">Data used by the command, converted to <typeparamref name="T"/>.</param>
    public void Execute(object parameter)
    {
        // Execute is not guarded by CanExecute; an unconvertible parameter is passed on as
        // default(T).
        Execute(Cast(parameter));
    }

    /// <summary>
    /// Determines if the command can be executed.
    /// </summary>
    /// <returns>True if the command can be executed.</returns>
    /// <remarks>
    /// The can-execute delegate is invoked with the default value of <typeparamref name="T"/>.
    /// </remarks>
    public bool CanExecute()
    {
        // Passes default(T), which is null for reference types and zero or false for value types,
        // so the delegate must accept that.
        return _canExecute?.Invoke(default(T)) ?? true;
    }

    /// <summary>
    /// Determines if the command can be executed.
    /// </summary>
    /// <param name="parameter">Data used by the command.  
    /// <para>If the command does not require data to be passed, this object can be set to <see langword="null" />.</para>
    /// </param>
    /// <returns>True if the command can be executed.</returns>
    public bool CanExecute(T parameter)
    {
        // A missing can-execute delegate yields true for any parameter.
        return _canExecute?.Invoke(parameter) ?? true;
    }

    /// <summary>
    /// Executes the command and invokes the <see cref="Action{T}"/> provided during construction.
    /// </summary>
    /// <param name="parameter">Data used by the command.  
    /// <para>If the command does not require data to be passed, this object can be set to <see langword="null" />.</para>
    /// </param>
    public void Execute(T parameter)
    {
        // Exceptions from the delegate propagate to the caller.
        _execute(parameter);
    }

    /// <summary>
    /// Executes the command and invokes the <see cref="Action{T}"/> provided during construction.
    /// </summary>
    /// <remarks>
    /// The execute delegate is invoked with the default value of <typeparamref name="T"/>.
    /// </remarks>
    public void Execute()
    {
        // The delegate receives default(T), for example 0 when T is int.
        _execute(default(T));
    }

    /// <summary>
    /// Raises <see cref="ICommand.CanExecuteChanged"/> so every
    /// command invoker can requery to check if the command can execute.
    /// <remarks>Note that this will trigger the execution of <see cref="ICommand.CanExecuteChanged"/> once for each invoker.</remarks>
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Accepts a property expression for fluent configuration; no property observation is performed.
    /// </summary>
    /// <typeparam name="TProp">The object type containing the property specified in the expression.</typeparam>
    /// <param name="propertyExpression">The property expression. Example: ObservesProperty(() => PropertyName).</param>
    /// <returns>The current instance of DelegateCommand</returns>
    public DelegateCommand<T> ObservesProperty<TProp>(Expression<Func<TProp>> propertyExpression)
    {
        // Returns the same instance without observing the property; CanExecuteChanged is raised
        // only by explicit RaiseCanExecuteChanged calls.
        return this;
    }

    /// <summary>
    /// Accepts a can-execute expression for fluent configuration; the expression is not evaluated or observed.
    /// </summary>
    /// <param name="canExecuteExpression">The property expression. Example: ObservesCanExecute(() => PropertyName).</param>
    /// <returns>The current instance of DelegateCommand</returns>
    public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
    {
        // The expression is ignored; the constructor delegate alone decides CanExecute.
        return this;
    }

    /// <summary>
    /// Conversion order: null gives default(T), an instance of T is returned as is, anything else
    /// goes through Convert.ChangeType, and any failure gives default(T). For example, with T = int
    /// the string "42" becomes 42, while "abc" becomes 0.
    /// </summary>
    private static T Cast(object parameter)
    {
        // Checked first so a null parameter never reaches Convert.ChangeType.
        if (parameter == null)
            return default(T);

        // A direct type match skips conversion and keeps the same reference for reference types.
        if (parameter is T typed)
            return typed;

        try
        {
            // Convert.ChangeType works only for IConvertible sources; throws for other types, and
            // also when T is a nullable value type, which lands in the catch.
            return (T)Convert.ChangeType(parameter, typeof(T));
        }
        catch
        {
            // Swallows every conversion error, so callers cannot tell a failed conversion from a
            // real default value.
            return default(T);
        }
    }
}
