/*
 * Two name/value pairs for option lists: EncryptionOptions matches a display Name to an encryption
 * setting string, and PushMode matches one to a push mode string.
 */
namespace WelvoRix.Core
{
    // Various option mapping classes to be displayed as pickers.
    public class EncryptionOptions
    {
        public string Name { get; set; }
        public string Encryption { get; set; }
        public EncryptionOptions(string name, string encryption)
        {
            Name = name;
            Encryption = encryption;
        }
    }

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
