namespace WelvoRix.Core;

/// <summary>
/// Use for returning strings from CSV file, used in ModelView, mainly Validation
/// </summary>
public interface ICSVStringResource
{
    /// <summary>
    /// Looks up display text by identifier.
    /// </summary>
    string GetString(string identifier);
}
