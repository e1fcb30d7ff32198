/*
 * Names the recents list filters All, Missed and Recorded as strings.
 */
namespace WelvoRix.Core;

public class RecentsCallLists
{
    public const string All = "All";
    public const string Missed = "Missed";
    public const string Recorded = "Recorded";
}
