using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// Provides an implementation of the <see cref="ICommand"/> interface
/// which can be used to route <see cref="ICommand"/> implementations
/// registered with the <see cref="RegisterCommand"/> method.
/// </summary>
public class CompositeCommand : ICommand
{
    /// <summary>
    /// Read only in the constructor; the choice to follow child CanExecuteChanged events cannot
    /// change after construction.
    /// </summary>
    private readonly bool _monitorCanExecuteChanged;
    /// <summary>
    /// Also serves as the lock object for every read and write of the list, so snapshots in
    /// CanExecute and Execute never see a half-changed list.
    /// </summary>
    private readonly List<ICommand> _registeredCommands = new List<ICommand>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeCommand"/> class.
    /// </summary>
    public CompositeCommand()
        : this(false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeCommand"/> class.
    /// </summary>
    /// <param name="monitorCanExecuteChanged">
    /// Indicates if the command should monitor the registered commands'
    /// <see cref="ICommand.CanExecuteChanged"/> event.</param>
    public CompositeCommand(bool monitorCanExecuteChanged)
    {
        _monitorCanExecuteChanged = monitorCanExecuteChanged;
    }

    /// <summary>
    /// An event handler that is subscribed to the <see cref="ICommand.CanExecuteChanged"/> event on all of the registered commands.
    /// Invokes a re-evaluation of CanExecute, see <see cref="ICommand.CanExecuteChanged"/> for more information.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Returns a read-only list of all of the registered commands.
    /// </summary>
    public IReadOnlyCollection<ICommand> RegisteredCommands
    {
        get
        {
            // Returns a read-only wrapper over the live list rather than a copy, so later
            // registrations show through it and it is read outside the lock.
            return _registeredCommands.AsReadOnly();
        }
    }

    /// <summary>
    /// Adds the command to the collection.
    /// </summary>
    /// <param name="command">Command to register.</param>
    public virtual void RegisterCommand(ICommand command)
    {
        // A null command is rejected here, while UnregisterCommand silently ignores null.
        if (command == null)
            throw new ArgumentNullException("command");

        lock (_registeredCommands)
        {
            // A command that is already registered is not added a second time, so it is executed
            // only once per Execute.
            if (!_registeredCommands.Contains(command))
            {
                _registeredCommands.Add(command);
            }
        }

        // The subscription happens outside the lock, so a handler raised by the child never runs
        // while the list is locked.
        if (_monitorCanExecuteChanged)
        {
            command.CanExecuteChanged += OnRegisteredCanExecuteChanged;
        }

        // Listeners are told to requery even when the list did not change.
        RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Removes the command from the collection.
    /// </summary>
    /// <param name="command">Command to unregister.</param>
    public virtual void UnregisterCommand(ICommand command)
    {
        // Null is a no-op with no event raised, unlike RegisterCommand which throws.
        if (command == null)
            return;

        lock (_registeredCommands)
        {
            // Removing a command that was never registered leaves the list unchanged but still
            // falls through to the unsubscribe and the event below.
            _registeredCommands.Remove(command);
        }
        if (_monitorCanExecuteChanged)
        {
            command.CanExecuteChanged -= OnRegisteredCanExecuteChanged;
        }

        RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Evaluates if the command can execute. Composite command can execute
    /// if all commands added in the collection can execute.
    /// </summary>
    /// <param name="parameter">Command Parameter</param>
    /// <returns><see langword="true"/> if all the commands allow execution.</returns>
    public bool CanExecute(object parameter)
    {
        ICommand[] commandList;
        lock (_registeredCommands)
        {
            // Snapshot under the lock; the child CanExecute calls below run without it, so a slow
            // child cannot block registration.
            commandList = _registeredCommands.ToArray();
        }
        // An empty composite reports false, so a button bound to it stays disabled until at least
        // one command is registered.
        if (commandList.Length == 0)
            return false;

        foreach (ICommand command in commandList)
        {
            // Stops at the first child that refuses; later children are not queried.
            if (!command.CanExecute(parameter))
                return false;
        }

        return true;
    }
        
    /// <summary>
    /// Executes all the commands.
    /// </summary>
    /// <param name="parameter">Command parameter.</param>
    public void Execute(object parameter)
    {
        // Take a snapshot of the possibly big collection of commands
        // so that we dont risk keeping the lock too long.
        ICommand[] commandList;
        lock (_registeredCommands)
        {
            commandList = _registeredCommands.ToArray();
        }

        // We will execute all the available commands, even if one
        // of them fail to execute unexpectedly.
        foreach (ICommand command in commandList)
        {
            try
            {
                // Each child is checked on its own, so the composite may run only the children
                // that currently allow it even if CanExecute on the composite returned false.
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
            catch
            {
                // Keep executing the rest of the commands.
            }
        }
    }

    /// <summary>
    /// Raises the <see cref="ICommand.CanExecuteChanged"/> event.
    /// causing the registered commands to be re-evaluated.  This
    /// will cause the <see cref="ICommand.CanExecute"/> method
    /// on the registered commands to be re-evaluated.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        // Raised on the calling thread; no dispatching to a UI thread is done here.
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Relays a child's change as a change of the composite, with the composite as sender.
    /// </summary>
    private void OnRegisteredCanExecuteChanged(object sender, EventArgs e)
    {
        RaiseCanExecuteChanged();
    }
}
