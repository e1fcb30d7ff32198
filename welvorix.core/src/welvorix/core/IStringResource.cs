namespace WelvoRix.Core;

/// <summary>
/// Use for returning strings from strings.csv
/// </summary>
public interface IStringResource
{
    /// <summary>
    /// Looks up text from strings.csv by identifier.
    /// </summary>
    string GetString(string identifier);
}
