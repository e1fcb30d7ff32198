/*
 * Key strings naming the fields of a dial rule record.
 */
namespace WelvoRix.Core
{
    public class DialRuleField
    {
        public const string Name = "Name";
        public const string MatchNumber = "MatchNumber";
        public const string PrefixAdd = "MatchNumber";
        public const string PrefixRemove = "MatchNumber";
    }
}
