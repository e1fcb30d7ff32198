/*
 * Pairs a localised label with an ImportContactsOption, so each import choice can be listed under
 * readable text.
 */
namespace WelvoRix.Core
{
    // Display options for import
    public class DisplayImportOptions
    {
        public string Localised { get; set; }
        public ImportContactsOption Option { get; set; }
        public DisplayImportOptions(string name, ImportContactsOption option)
        {
            Localised = name;
            Option = option;
        }
    }
}
