/*
 * Pairs a display name with a language value, both set once by the constructor.
 */
namespace welvorix.core
{
    public class LanguageString
    {
        public string Name { get; set; }
        public string Language { get; set; }

        public LanguageString(string name, string language)
        {
            Name = name;
            Language = language;
        }
    }
}
