/*
 * Field-name string constants used to refer to dial rule fields.
 */
namespace welvorix.core;

public class DialRuleField
{
    public const string Name = "Name";
    public const string MatchNumber = "MatchNumber";
    public const string PrefixAdd = "MatchNumber";
    public const string PrefixRemove = "MatchNumber";
}
