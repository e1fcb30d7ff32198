/*
 * Tests the contact store on a fresh database each time, with WelvoRix.Services and its own
 * WelvoRix.Core loaded in the LibraryContext named by the test assembly's WelvoRixServices
 * metadata. Each ContactsService made over a new DbContextService counts as a separate start of
 * the program, so a second instance reads only what the first one saved.
 */
using System.Reflection;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// The WPF program's contact store (WelvoRix.Services: ContactsService on DbContextService), loaded with its own
/// WelvoRix.Core in a context of its own.
/// </summary>
public partial class WelvoRixLibraryTests
{
    /// <summary>
    /// The context is built from the value of the assembly's WelvoRixServices metadata, and Single
    /// throws unless exactly one such entry exists.
    /// </summary>
    private static readonly LibraryContext Services = new(typeof(WelvoRixLibraryTests).Assembly
        .GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "WelvoRixServices").Value);

    /// <summary>
    /// Types such as PersonModel must come from this context to be accepted by ContactsService.
    /// </summary>
    private static dynamic NewIn(string assembly, string type, params object[] args) =>
        Activator.CreateInstance(Services.LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, throwOnError: true), args);

    /// <summary>Runs a test on a new database: its file lives under the application data folder (XDG_CONFIG_HOME here).</summary>
    private static void OnANewDatabase(Action test)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // Pointing XDG_CONFIG_HOME at a fresh folder gives each test its own database file.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(dir, "config")).FullName);
        try
        {
            test();
        }
        finally
        {
            // The old value is restored even when the test fails; if it was unset, null removes
            // the variable again.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ContactSavedOnANewDatabaseIsReadByTheNextStart() => OnANewDatabase(() =>
    {
        // The store and its database context are made together.
        dynamic contacts = NewIn("WelvoRix.Services", "WelvoRix.Services.ContactsService", NewIn("WelvoRix.Services", "WelvoRix.Services.DbContextService"));
        dynamic person = NewIn("WelvoRix.Core", "WelvoRix.Core.PersonModel");
        person.FirstName = "Ann";
        person.LastName = "Lee";
        contacts.UpdateContact(person);
        contacts.SaveChanges();

        dynamic next = NewIn("WelvoRix.Services", "WelvoRix.Services.ContactsService", NewIn("WelvoRix.Services", "WelvoRix.Services.DbContextService"));
        // The second start reads the saved contact and builds "Ann Lee" from the two names.
        Assert.Equal("Ann Lee", (string)next.Contacts[0].FullName);
    });

    [Fact]
    public void SavingAContactThatAnotherStartDeletedFails() => OnANewDatabase(() =>
    {
        dynamic contacts = NewIn("WelvoRix.Services", "WelvoRix.Services.ContactsService", NewIn("WelvoRix.Services", "WelvoRix.Services.DbContextService"));
        dynamic person = NewIn("WelvoRix.Core", "WelvoRix.Core.PersonModel");
        person.FirstName = "Ann";
        contacts.UpdateContact(person);
        contacts.SaveChanges();
        dynamic next = NewIn("WelvoRix.Services", "WelvoRix.Services.ContactsService", NewIn("WelvoRix.Services", "WelvoRix.Services.DbContextService"));
        // The second start deletes the stored contact before the first one saves its edit.
        next.RemoveContact(next.Contacts[0]);
        next.SaveChanges();

        // The edit is not stored: the caller hears of it.
        person.LastName = "Lee";
        contacts.UpdateContact(person);
        // Any exception type passes, because only the failure itself is checked.
        Assert.ThrowsAny<Exception>(() => { contacts.SaveChanges(); });
    });
}
