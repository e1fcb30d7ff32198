namespace WelvoRix.Core;

/// <summary>
/// Use for returning Error messages from ErrorMessages.csv
/// </summary>
public interface IErrorMessageResource
{
    /// <summary>
    /// Looks up error text by identifier.
    /// </summary>
    string GetString(string identifier);
}
