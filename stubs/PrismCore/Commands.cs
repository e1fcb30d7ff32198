// Stands in for Prism's commands (Prism.Commands): DelegateCommand(<T>) around an action, and
// CompositeCommand, which runs every registered command.
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action executeMethod) => _execute = executeMethod;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute() => _execute();

        void ICommand.Execute(object parameter) => _execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> executeMethod) => _execute = executeMethod;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _execute(parameter);

        void ICommand.Execute(object parameter) => _execute(parameter == null ? default : (T)parameter);
    }

    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            // Unlike Prism's CompositeCommand, which throws when a command is registered twice or
            // into itself, any command is added here.
            lock (_commands) _commands.Add(command);
        }

        public void UnregisterCommand(ICommand command)
        {
            lock (_commands) _commands.Remove(command);
        }

        public bool CanExecute(object parameter)
        {
            // With no commands this gives true, where Prism's CompositeCommand gives false.
            lock (_commands) return _commands.All(c => c.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            ICommand[] commands;
            lock (_commands) commands = _commands.ToArray();
            foreach (var command in commands) command.Execute(parameter);
        }
    }
}
