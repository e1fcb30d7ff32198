/*
 * Collects dialog identifier strings as constants so every caller shares one spelling; each value
 * is identical to its constant's name.
 */
namespace WelvoRix.Core;

public class DialogNames 
{ 
    /// <summary>
    /// Being const, these values are copied into each referencing assembly at compile time, so
    /// changing one requires rebuilding those callers.
    /// </summary>
    public const string DeleteGroup = "DeleteGroup";
    public const string RenameGroup = "RenameGroup";
    public const string VideoControls = "VideoControls";
    public const string DeleteContact = "DeleteContact";
    public const string DisplayError = "DisplayError";
    public const string SelectTransferDialog = "SelectTransferDialog";
    public const string NewGroup = "NewGroup";
    public const string ImportContacts = "ImportContacts";
    public const string DeleteSIPAccount = "DeleteSIPAccount";
    public const string SetSounds = "SetSounds";
    public const string VideoSettings = "VideoSettings";
    public const string VideoButtonsControls = "VideoButtonsControls";
    public const string LocalVideo = "LocalVideo";
    public const string CallStatistics = "CallStatistics";
}
