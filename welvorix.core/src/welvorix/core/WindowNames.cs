/*
 * Window identifier strings, each equal to its constant name.
 */
namespace WelvoRix.Core;

/*
 * Identifiers for the application's windows.
 */
public class WindowNames
{
    /// <summary>
    /// SelectTransferWindow differs from ViewNames.SelectTransfer and
    /// DialogNames.SelectTransferDialog, so each identifier kind needs its own constant.
    /// </summary>
    public const String SelectTransferWindow = "SelectTransferWindow";
    public const String NoLogoWindow = "NoLogoWindow";
    public const String VideoWindow = "VideoWindow";
    public const String MediumWindow = "MediumWindow";
    public const String SmallWindow = "SmallWindow";
    public const String AboutWindow = "AboutWindow";
    public const String VideoButtonsWindow = "VideoButtonsWindow";
    public const String VideoSettingsWindow = "VideoSettingsWindow";
    public const String LocalVideoHolder = "LocalVideoHolder";
}
