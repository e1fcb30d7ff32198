// Added for the WPF program's core (WelvoRix.Core): the in-call "more options" menu entries,
// named as CallCollection.ShowMoreOptions handles them.
namespace WelvoRix.Core;

public enum MultiIncallOption
{
    Record,
    Merge,
    Split,
    Video
}
