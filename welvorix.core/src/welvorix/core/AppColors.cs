/*
 * Shared colour constants held as hex strings. DorriNix and WelvoRix carry the same value, and the
 * WelvoRix and WelvoRixAccent bases each have Pointer and Pressed variants beside them.
 */
namespace welvorix.core;

public class AppColors
{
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
    public const string Gray = "#95959595";
    public const string White = "#FFFFFF";
}
