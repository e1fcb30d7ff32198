using System.Collections;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// The WPF program's preferences record (WelvoRix.Services: SettingsService on DbContextService), which its
/// main window and its preferences dialog share.
/// </summary>
public partial class WelvoRixLibraryTests
{
    [Fact]
    public void LanguagePickedInPreferencesIsTheOneTheMainWindowReadsAndTheNextStartFinds() => OnANewDatabase(() =>
    {
        // The start seeds the record (BackgroundService); the main window keeps the one it reads then.
        dynamic settings = NewIn("WelvoRix.Services", "WelvoRix.Services.SettingsService",
            NewIn("WelvoRix.Services", "WelvoRix.Services.DbContextService"), null, null, null);
        settings.UpdatePreferences(NewIn("WelvoRix.Core", "WelvoRix.Core.Preferences"));
        settings.SaveChanges();
        dynamic main = ((IEnumerable)settings.UserPreferences).Cast<object>().First();

        // The preferences dialog reads it again; its language picker sets the name, Save stores it.
        dynamic prefs = ((IEnumerable)settings.UserPreferences).Cast<object>().First();
        prefs.language = "German";
        settings.UpdatePreferences(prefs);
        settings.SaveChanges();
        Assert.Equal("German", (string)main.language);

        dynamic next = NewIn("WelvoRix.Services", "WelvoRix.Services.SettingsService",
            NewIn("WelvoRix.Services", "WelvoRix.Services.DbContextService"), null, null, null);
        Assert.Equal("German", (string)((IEnumerable)next.UserPreferences).Cast<dynamic>().First().language);
    });
}
