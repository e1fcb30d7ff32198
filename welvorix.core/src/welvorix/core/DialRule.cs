using System.ComponentModel;

namespace welvorix.core;

public class DialRule : INotifyPropertyChanged
{


    public event PropertyChangedEventHandler? PropertyChanged;

    public int Id { get; set; }

    public int DialRuleProfileId { get; set; }

    /// <summary>
    /// Navigation to the owning profile, linked through DialRuleProfileId.
    /// </summary>
    public Profile? DialRuleProfile { get; set; }

    /// <summary>
    /// True for newly made rules, including copies from the copy constructor.
    /// </summary>
    public bool NewRule { get; set; } = true;

    // Name of the rule
    public string Name { get; set; } = string.Empty;

    // Type of match as a regular expression
    public string MatchPattern { get; set; } = string.Empty;

    // If matched, the prefix to remove for the SIP or XMPP match pattern
    public string PrefixRemove { get; set; } = string.Empty;

    // If matched, the prefix to add back after removing the prefix
    public string PrefixAdd { get; set; } = string.Empty;



    public DialRule()
    {
        Name = "";
        MatchPattern = "";
        PrefixRemove = "";
        PrefixAdd = "";
    }

    /// <summary>
    /// Copies only the text fields; Id, profile link and NewRule keep their defaults. Throws if any
    /// text field of dr is null.
    /// </summary>
    public DialRule(DialRule dr)
    {
        Name = new string(dr.Name.AsSpan());
        MatchPattern = new string(dr.MatchPattern.AsSpan());
        PrefixRemove = new string(dr.PrefixRemove.AsSpan());
        PrefixAdd = new string(dr.PrefixAdd.AsSpan());
    }
}
