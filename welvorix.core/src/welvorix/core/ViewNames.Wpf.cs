/*
 * Gathers view identifier strings as constants, each value identical to its constant name, so
 * callers share one spelling. Many views come as a plain name and a Tablet-suffixed twin, and
 * codec views add a Mobile-prefixed form. Because these are const fields, their values are copied
 * into each referencing assembly at compile time, so changing one requires rebuilding those
 * callers.
 */
namespace WelvoRix.Core;

public class ViewNames
{
    public const String WebHelp = "WebHelp";
    public const String ConfigFailed = "ConfigFailed";
    public const String DTMFKeyPad = "DTMFKeyPad";
    public const String OptionsKeyPad = "OptionsKeyPad";
    public const String InCallScreen = "InCallScreen";
    public const String IncomingCall = "IncomingCall";
    public const String IncomingCallOptions = "IncomingCallOptions";
    /// <summary>
    /// SIPLogin and SIPLoginTablet are distinct strings, as is every plain and Tablet pair here, so
    /// a lookup by one name never finds the other.
    /// </summary>
    public const String SIPLogin = "SIPLogin";
    public const String SIPLoginTablet = "SIPLoginTablet";
    public const String TabScreen = "TabScreen";
    /// <summary>
    /// VoiceMessages has its Tablet twin right below.
    /// </summary>
    public const String VoiceMessages = "VoiceMessages";
    public const String VoiceMessagesTablet = "VoiceMessagesTablet";
    public const String Setup = "Setup";
    public const String SplashScreen = "SplashScreen";
    /// <summary>
    /// LoginScreen's Tablet twin, LoginScreenTablet, is declared further down in the next group.
    /// </summary>
    public const String LoginScreen = "LoginScreen";
    /// <summary>
    /// The eight names ending in Permission form one group, one view per permission kind;
    /// PermissionsScreen further down is a separate name.
    /// </summary>
    public const String MicPermission = "MicPermission";
    public const String CallPhonePermission = "CallPhonePermission";
    public const String IgnoreBatteryPermission = "IgnoreBatteryPermission";
    public const String CameraPermission = "CameraPermission";
    public const String ContactsPermission = "ContactsPermission";
    public const String BluetoothPermission = "BluetoothPermission";
    public const String NearbyPermission = "NearbyPermission";
    public const String NotificationsPermission = "NotificationsPermission";

    /// <summary>
    /// Tablet twins are not complete: ContactsDetailTablet has no plain ContactsDetail in this
    /// class, and names such as Devices, SIPLog, About and ShortcutKeys have no Tablet form.
    /// </summary>
    public const String LoginScreenTablet = "LoginScreenTablet";
    public const String SignInScreenTablet = "SignInScreenTablet";
    public const String SignInScreen = "SignInScreen";
    public const String MainViewTablet = "MainViewTablet";
    public const String MainView = "MainView";
    public const String ContactsDetailTablet = "ContactsDetailTablet";
    public const String EditContact = "EditContact";
    public const String EditContactTablet = "EditContactTablet";
    public const String DisplayContact = "DisplayContact";
    public const String DisplayContactTablet = "DisplayContactTablet";
    public const String SIPAccountsTablet = "SIPAccountsTablet";
    public const String SIPAccounts = "SIPAccounts";
    public const String CheckUpdates = "CheckUpdates";
    public const String SettingsDetailView = "SettingsDetailView";
    public const String NewMessageTablet = "NewMessageTablet";
    public const String NewMessage = "NewMessage";
    public const String Devices = "Devices";
    public const String SIPLog = "SIPLog";
    /// <summary>
    /// Help and About share their strings with MenuItemNames.Help and MenuItemNames.About, so a
    /// string value alone cannot tell a view name from a menu item name.
    /// </summary>
    public const String Help = "Help";
    public const String About = "About";
    public const String ShortcutKeys = "ShortcutKeys";
    public const String AlertsAndSounds = "AlertsAndSounds";
    public const String AlertsAndSoundsTablet = "AlertsAndSoundsTablet";
    /// <summary>
    /// Codec views use a third pattern: desktop names AudioCodecs and VideoCodecs sit beside
    /// Mobile-prefixed MobileAudioCodecs and MobileVideoCodecs rather than Tablet twins.
    /// </summary>
    public const String AudioCodecs = "AudioCodecs";
    public const String VideoCodecs = "VideoCodecs";
    public const String MobileAudioCodecs = "MobileAudioCodecs";
    public const String MobileVideoCodecs = "MobileVideoCodecs";
    public const String DialPlanTablet = "DialPlanTablet";
    public const String DialPlan = "DialPlan";
    public const String PreferencesScreenTablet = "PreferencesScreenTablet";
    public const String PreferencesScreen = "PreferencesScreen";
    public const String PermissionsScreen = "PermissionsScreen";
    public const String EditRuleTablet = "EditRuleTablet";
    public const String EditRule = "EditRule";
    public const String EditShortcutKey = "EditShortcutKey";
    public const String SIPDetailTablet = "SIPDetailTablet";
    public const String SIPDetail = "SIPDetail";
    public const String AdvancedTablet = "AdvancedTablet";
    public const String Advanced = "Advanced";

    /// <summary>
    /// The plain forms of these tablet views appear later as DialPad, ContactsScreen,
    /// RecentsScreen, SettingsScreen and Messaging; only FavoritesScreen sits beside its twin.
    /// </summary>
    public const String DialPadTablet = "DialPadTablet";
    public const String ContactsScreenTablet = "ContactsScreenTablet";
    public const String FavoritesScreenTablet = "FavoritesScreenTablet";
    public const String FavoritesScreen = "FavoritesScreen";
    public const String RecentsScreenTablet = "RecentsScreenTablet";
    public const String SettingsScreenTablet = "SettingsScreenTablet";
    public const String MessagingTablet = "MessagingTablet";
    public const String MessageDetailTablet = "MessageDetailTablet";
    public const String MessageDetail = "MessageDetail";
    /// <summary>
    /// Three names end in Empty, MessageDetailEmpty, RecentsDetailEmpty and InCallScreenEmpty, each
    /// sharing its stem with another view here.
    /// </summary>
    public const String MessageDetailEmpty= "MessageDetailEmpty";
    /// <summary>
    /// InCallScreen, MultiInCallScreen and SingleCall have Tablet twins, while MultiCallList,
    /// SelectTransfer and MultiSplitList do not.
    /// </summary>
    public const String InCallScreenTablet = "InCallScreenTablet";
    public const String MultiInCallScreenTablet = "MultiInCallScreenTablet";
    public const String SingleCallTablet = "SingleCallTablet";
    public const String MultiInCallScreen = "MultiInCallScreen";
    public const String MultiCallList = "MultiCallList";
    public const String SelectTransfer = "SelectTransfer";
    public const String MultiSplitList = "MultiSplitList";

    public const String MobileVideo = "MobileVideo";
    public const String SingleCall = "SingleCall";
    public const String RecentsDetailTablet = "RecentsDetailTablet";
    public const String RecentsDetail = "RecentsDetail";
    public const String RecentsDetailEmpty = "RecentsDetailEmpty";
    public const String InCallScreenEmpty = "InCallScreenEmpty";
    public const String NewSIPAccount = "NewSIPAccount";
    public const String LogScreen = "LogScreen";
    public const String MobileMainView = "MobileMainView";
    public const String DialPad = "DialPad";
    public const String ContactsScreen = "ContactsScreen";
    public const String RecentsScreen = "RecentsScreen";
    public const String SettingsScreen = "SettingsScreen";
    public const String Messaging = "Messaging";
    public const String MobileTabsContainer = "MobileTabsContainer";
    /// <summary>
    /// Subscriptions has a Tablet twin; SubscribeNow does not.
    /// </summary>
    public const String Subscriptions = "Subscriptions";
    public const String SubscriptionsTablet = "SubscriptionsTablet";
    public const String SubscribeNow = "SubscribeNow";
}
