namespace WelvoRix.Windows
{
    /// <summary>
    /// An entry of ConditionalEventTriggerCollection.
    /// </summary>
    public class ConditionalEventTrigger
    {
    }
}
