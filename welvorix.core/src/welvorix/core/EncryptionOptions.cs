/*
 * Holds an encryption choice as a display name paired with an encryption value, both set by the
 * constructor.
 */
namespace welvorix.core
{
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
}
