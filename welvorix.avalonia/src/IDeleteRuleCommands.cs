using Prism.Commands;

namespace welvorix.avalonia
{
    /// <summary>
    /// Children register with this composite command; executing it runs each registered child.
    /// </summary>
    public interface IDeleteRuleCommands
    {
        CompositeCommand DeleteRuleCommand { get; }
    }
}
