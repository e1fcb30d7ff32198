/*
 * Groups related string constants into small classes: recents filters, push modes and registration
 * styles, language names, video quality values, an alert name, menu items, dialogs and windows.
 * One class holds int widths instead. Several values repeat text found in other classes, so a bare
 * string cannot tell which class it came from.
 */
namespace welvorix.core
{
    /// <summary>
    /// Three recents filters; each value equals its member name.
    /// </summary>
    public class RecentsCallLists
    {
        public const string All = "All";
        public const string Missed = "Missed";
        public const string Recorded = "Recorded";

    }
    public class PushModeOptions
    {
        /// <summary>
        /// Off and Push have the same text as Constants.Off and Constants.Push, so values from
        /// either class compare equal.
        /// </summary>
        public const string Off = "Off";
        public const string Push = "Push";
        public const string RunInBackground = "RunInBackground";
    }

    /// <summary>
    /// Registration styles for push mode; each value equals its member name.
    /// </summary>
    public class PushModeRegistration
    {
        public const string MultipleRegistrations = "MultipleRegistrations";
        public const string PushSynchronous = "PushSynchronous";
        public const string PushSingleRegister = "PushSingleRegister";
    }

    /// <summary>
    /// Forty language names, each value identical to its member name with no spaces, including the
    /// compound ones such as BrazilianPortuguese.
    /// </summary>
    public class Languages                                  // text not translated
    {
        public const string English = "English";
        public const string Russian = "Russian";
        public const string Spanish = "Spanish";
        public const string Turkish = "Turkish";
        public const string French = "French";
        public const string German = "German";
        public const string Korean = "Korean";
        public const string BrazilianPortuguese = "BrazilianPortuguese";
        public const string Arabic = "Arabic";
        public const string Japanese = "Japanese";
        public const string Polish = "Polish";
        public const string Malay = "Malay";
        public const string ChineseTraditional = "ChineseTraditional";
        public const string ChineseSimplified = "ChineseSimplified";
        public const string Italian = "Italian";
        public const string Bulgarian = "Bulgarian";
        public const string Czech = "Czech";
        public const string Danish = "Danish";
        public const string Dutch = "Dutch";
        public const string Finnish = "Finnish";
        public const string Filipino = "Filipino";
        public const string Greek = "Greek";
        public const string Hungarian = "Hungarian";
        public const string Indonesian = "Indonesian";
        public const string Norwegian = "Norwegian";
        public const string Persian = "Persian";
        public const string Slovak = "Slovak";
        public const string Swedish = "Swedish";
        public const string Thai = "Thai";
        public const string Vietnamese = "Vietnamese";
        public const string Hindi = "Hindi";
        public const string Ukrainian = "Ukrainian";
        public const string Romanian = "Romanian";
        public const string Bengali = "Bengali";
        public const string Urdu = "Urdu";
        public const string PortuguesePortugal = "PortuguesePortugal";
        public const string Croatian = "Croatian";
        public const string Serbian = "Serbian";
        public const string Slovenian = "Slovenian";
        public const string Estonian = "Estonian";

    }

    /// <summary>
    /// Video quality values, mostly equal to their member names.
    /// </summary>
    public class VideoQualityValue
    {
        public const string Low = "Low";
        public const string Medium = "Medium";
        public const string VGA = "VGA";
        /// <summary>
        /// HVGA is the exception: its value is "480P", not "HVGA", so a lookup by member name will
        /// not match stored text.
        /// </summary>
        public const string HVGA = "480P";
        public const string HD720 = "HD720";
        public const string HD1080 = "HD1080";
    }

    /// <summary>
    /// The only member's name, kIncoming, differs from its value "IncomingAlert".
    /// </summary>
    public class Alerts
    {
        public const string kIncoming = "IncomingAlert";
    }

    // pixel widths
    public class PixelWidths
    {
        /// <summary>
        /// Unlike the other classes here these are int constants, and each value is the number in
        /// its own name.
        /// </summary>
        public const int PW640 = 640;
        public const int PW64 = 64;
        public const int PW92 = 92;
    }

    // menu items
    public class MenuItemNames
    {
        /// <summary>
        /// Menu item names; each value equals its member name.
        /// </summary>
        public const string Softphone = "Softphone";
        public const string Account = "Account";
        public const string Preferences = "Preferences";

        
        public const string Messages = "Messages";
        public const string Video = "Video";
        
        
        public const string Exit = "Exit";
        public const string Contacts = "Contacts";
        /// <summary>
        /// NewGroup and ImportContacts have the same text as the matching DialogNames members, so
        /// the text alone cannot tell a menu item from a dialog name.
        /// </summary>
        public const string NewGroup = "NewGroup";
        public const string AddContact = "AddContact";
        public const string ImportContacts = "ImportContacts";
        public const string Help = "Help";
        public const string CheckforUpdates = "CheckforUpdates";
        /// <summary>
        /// About and Help also equal ViewNames.About and ViewNames.Help.
        /// </summary>
        public const string About = "About";

    }


    /// <summary>
    /// Dialog names; each value equals its member name.
    /// </summary>
    public class DialogNames
    {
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
           public const string LocalVideo = "LocalVideo";
          /// <summary>
          /// CallStatistics has the same text as ViewNames.CallStatistics.
          /// </summary>
          public const string CallStatistics = "CallStatistics";
          public const string BuddyRequestDialog = "BuddyRequestDialog";
          /// <summary>
          /// AddXmppBuddyDialog lives here, while the SIP counterpart AddSipBuddyDialog is declared
          /// in ViewNames.
          /// </summary>
          public const string AddXmppBuddyDialog = "AddXmppBuddyDialog";
          public const string BuddyTypePickerDialog = "BuddyTypePickerDialog";
          public const string FileOfferDialog = "FileOfferDialog";
        public const string RoomInviteDialog = "RoomInviteDialog";
          public const string ImageCropperView = "ImageCropperView";
    }

    /// <summary>
    /// Window names; each value equals its member name. VideoSettingsWindow and
    /// CallStatisticsWindow differ from the dialog keys VideoSettings and CallStatistics.
    /// </summary>
    public class WindowNames
    {
          public const string SelectTransferWindow = "SelectTransferWindow";
        public const string NoLogoWindow = "NoLogoWindow";
        public const string VideoWindow = "VideoWindow";
        public const string MediumWindow = "MediumWindow";
        public const string SmallWindow = "SmallWindow";
        public const string AboutWindow = "AboutWindow";
        public const string VideoSettingsWindow = "VideoSettingsWindow";
        public const string CallStatisticsWindow = "CallStatisticsWindow";
        public const string LocalVideoHolder = "LocalVideoHolder";
    }
}
