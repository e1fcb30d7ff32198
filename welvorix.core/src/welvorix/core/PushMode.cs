/*
 * Pairs a push display name with a mode string, both set by the constructor.
 */
namespace welvorix.core
{
    public class PushMode 
    {
        public string Name { get; set; }
        public string Mode { get; set; }

        public PushMode(string name, string mode)
        {
            Name = name;
            Mode = mode;
        }
    }
}
