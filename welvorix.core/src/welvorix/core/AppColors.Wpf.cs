/*
 * Hex color strings for the app's palette: a base blue and an accent, each with pointer and
 * pressed variants, plus a sign-in button color and plain named colors.
 */
namespace WelvoRix.Core;

public class AppColors
{
    /// <summary>
    /// Same value as WelvoRix, so both names give one blue.
    /// </summary>
    public const string DorriNix = "#1470A3";

    public const string WelvoRix = "#1470A3";
    public const string WelvoRixPointer = "#195F8A";
    public const string WelvoRixPressed = "#1B4F72";
            
    public const string WelvoRixAccent = "#1580B4";
    public const string WelvoRixAccentPointer = "#1B6D98";
    public const string WelvoRixAccentPressed = "#1D5A7D";

    public const string SignInButton = "#009900";
    public const string Green = "#00FF00";
    public const string Black = "#000000";
    /// <summary>
    /// Gray has eight hex digits, which WPF color parsing reads as alpha followed by red, green and
    /// blue.
    /// </summary>
    public const string Gray = "#95959595";

    public const string White = "#FFFFFF";
}
