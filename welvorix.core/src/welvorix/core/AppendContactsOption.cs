/*
 * Two-value choice; Append is zero and therefore the default.
 */
namespace WelvoRix.Core;

public enum AppendContactsOption
{
    Append, 
    Erase
}
