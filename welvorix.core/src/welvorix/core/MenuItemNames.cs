namespace WelvoRix.Core;

/*
 * These are identifiers that are used widely on all platforms.
 * Providing a constant is nice because it avoids situations where
 * a spelling mistake happens and breaks a feature in a non-obvious way.
 */
public class MenuItemNames
{
    /// <summary>
    /// Menu identifiers compared by string across platforms; the value, not the constant name, is
    /// what is matched, so editing a value breaks every handler that expects it.
    /// </summary>
    public const string Softphone = "Softphone";
    public const string Account = "Account";
    public const string Preferences = "Preferences";
    public const string Messages = "Messages";
    public const string Video = "Video";
    public const string Exit = "Exit";
    public const string Contacts = "Contacts";
    public const string NewGroup = "NewGroup";
    public const string AddContact = "AddContact";
    public const string ImportContacts = "ImportContacts";
    public const string Help = "Help";
    public const string CheckforUpdates = "CheckforUpdates";
    public const string About = "About";
}
