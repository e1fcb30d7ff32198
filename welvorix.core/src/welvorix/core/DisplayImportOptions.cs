/*
 * Pairs a localised display string with an import-contacts option; both are set in the constructor
 * and stay writable afterwards.
 */
namespace welvorix.core;

public class DisplayImportOptions
{
    public string Localised { get; set; }
    public ImportContactsOption Option { get; set; }
    
    public DisplayImportOptions (string name, ImportContactsOption option)
    {
        Localised = name;
        Option = option;
    }
}
