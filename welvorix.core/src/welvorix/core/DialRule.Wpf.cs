/*
 * Describes one dialling rule: a match pattern plus a prefix to strip and a prefix to add, linked
 * to a Profile through DialRuleProfileId. The copy constructor copies only those four strings, so
 * the copy has Id 0, no profile link, and NewRule true from its initializer.
 */
using System.ComponentModel;

namespace WelvoRix.Core
{
    public class DialRule: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public int Id { get; set;}
        public string Name { get; set; }
        public string MatchPattern { get; set; }
        public string PrefixRemove { get; set; }
        public string PrefixAdd { get; set; }
        public bool NewRule { get; set; } = true;
        public int DialRuleProfileId { get; set; }
        public Profile DialRuleProfile {get; set; }
        
        public DialRule () { 
        
            Name = "";
            MatchPattern = "";
            PrefixRemove = "";
            PrefixAdd = "";
        }
        
        public DialRule(DialRule dr)
        {
            Name = new string(dr.Name);
            MatchPattern = new string(dr.MatchPattern);
            PrefixRemove = new string(dr.PrefixRemove);
            PrefixAdd = new string(dr.PrefixAdd);
        }
    }
}
