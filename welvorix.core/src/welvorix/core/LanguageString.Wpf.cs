/*
 * Pairs a display name with a language value, both set by the constructor and writable afterwards.
 */
namespace WelvoRix.Core
{
    // Language strings for app languages
    public class LanguageString
    {
        public string Name { get; set;}
        public string Language { get; set;}

        public LanguageString(string name, string language)
        {
            Name = name;
            Language = language;
        }
    }
}
