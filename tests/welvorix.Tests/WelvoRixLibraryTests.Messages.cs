using System.ComponentModel;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// Rules of the WPF program's libraries behind its preferences (issue 22).
/// </summary>
public partial class WelvoRixLibraryTests
{
    [Fact]
    public void SavingAnEditedShortcutKeyTellsThePreferencesListItsNewCombination()
    {
        // the default "AnswerCall" key, as Preferences adds it; EditShortcutKey changes its flags
        // and its Save rebuilds the combination that the ShortcutKeys list shows
        dynamic key = New("ShortcutKey", false, "AnswerCall", "Answer call", true, false, true, false, "A");
        var changed = new List<string>();
        ((INotifyPropertyChanged)key).PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        key.Alt = false;
        key.Ctrl = true;
        key.Character = "K";
        key.CreateCombination();

        Assert.Equal("Shift + Control + K", (string)key.KeyCombination);
        Assert.Contains("KeyCombination", changed);
    }
}
