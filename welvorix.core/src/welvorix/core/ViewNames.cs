/*
 * Declares the string keys for every named view. Each value is identical to its member name. Many
 * keys come in pairs, where a second key carries a Tablet suffix; others have no such partner.
 * Some texts also appear in other constant classes, so equal strings may come from different
 * classes.
 */
namespace welvorix.core
{
    public class ViewNames
    {
          /// <summary>
          /// WebHelp and Help are separate keys with different text.
          /// </summary>
          public const string WebHelp = "WebHelp";

        public const string ConfigFailed = "ConfigFailed";
        public const string DTMFKeyPad = "DTMFKeyPad";
          public const string OptionsKeyPad = "OptionsKeyPad";
          public const string InCallScreen = "InCallScreen";
          public const string IncomingCall = "IncomingCall";
          public const string IncomingCallOptions = "IncomingCallOptions";
          /// <summary>
          /// SIPLogin, VoiceMessages and LoginScreen each have a Tablet-suffixed partner;
          /// OnboardingWelcome, Setup and SplashScreen do not.
          /// </summary>
          public const string SIPLogin = "SIPLogin";
          public const string SIPLoginTablet = "SIPLoginTablet";
          public const string OnboardingWelcome = "OnboardingWelcome";
          public const string TabScreen = "TabScreen";
          public const string VoiceMessages = "VoiceMessages";
          public const string VoiceMessagesTablet = "VoiceMessagesTablet";
          public const string Setup = "Setup";
          public const string SplashScreen = "SplashScreen";
          public const string LoginScreen = "LoginScreen";
          /// <summary>
          /// Eight permission keys, each ending in Permission; PermissionsScreen further down is a
          /// separate key.
          /// </summary>
          public const string MicPermission = "MicPermission";
          public const string CallPhonePermission = "CallPhonePermission";
          public const string IgnoreBatteryPermission = "IgnoreBatteryPermission";
          public const string CameraPermission = "CameraPermission";
          public const string ContactsPermission = "ContactsPermission";
          public const string BluetoothPermission = "BluetoothPermission";
          public const string NearbyPermission = "NearbyPermission";
          public const string NotificationsPermission = "NotificationsPermission";
          public const string LoginScreenTablet = "LoginScreenTablet";
          public const string SignInScreenTablet = "SignInScreenTablet";
          public const string SignInScreen = "SignInScreen";
          public const string MainViewTablet = "MainViewTablet";
          public const string MainView = "MainView";
          /// <summary>
          /// ContactsDetailTablet has no unsuffixed ContactsDetail key in this class.
          /// </summary>
          public const string ContactsDetailTablet = "ContactsDetailTablet";
          public const string EditContact = "EditContact";
          public const string EditContactTablet = "EditContactTablet";
          public const string AddXmppBuddyView = "AddXmppBuddyView";
          public const string AddSipBuddyView = "AddSipBuddyView";
          public const string AddFavoriteView = "AddFavoriteView";
          public const string ContactPickerView = "ContactPickerView";
          public const string DetailFavoriteView = "DetailFavoriteView";
          /// <summary>
          /// AddSipBuddyDialog is a view key despite its suffix, while AddXmppBuddyDialog and
          /// BuddyTypePickerDialog are in DialogNames. AddXmppBuddyView and BuddyTypePickerView are
          /// the view keys here.
          /// </summary>
          public const string AddSipBuddyDialog = "AddSipBuddyDialog";
          public const string BuddyTypePickerView = "BuddyTypePickerView";
          public const string DisplayContact = "DisplayContact";
          public const string DisplayContactTablet = "DisplayContactTablet";
          public const string SIPAccountsTablet = "SIPAccountsTablet";
          public const string SIPAccounts = "SIPAccounts";
          public const string CheckUpdates = "CheckUpdates";
          public const string SettingsDetailView = "SettingsDetailView";
          public const string NewMessageTablet = "NewMessageTablet";
          public const string NewMessage = "NewMessage";
          public const string Devices = "Devices";
          public const string SIPLog = "SIPLog";
          /// <summary>
          /// Help and About have the same text as the MenuItemNames members.
          /// </summary>
          public const string Help = "Help";
        public const string About = "About";
          public const string ShortcutKeys   = "ShortcutKeys";
          public const string AlertsAndSounds = "AlertsAndSounds";   
          public const string AlertsAndSoundsTablet = "AlertsAndSoundsTablet";
          /// <summary>
          /// SoundsTablet has no unsuffixed Sounds key; the unsuffixed partner of
          /// AlertsAndSoundsTablet is AlertsAndSounds.
          /// </summary>
          public const string SoundsTablet = "SoundsTablet";
          public const string AudioCodecs = "AudioCodecs";
          public const string VideoCodecs = "VideoCodecs";
          /// <summary>
          /// The Mobile-prefixed codec keys are separate strings from AudioCodecs and VideoCodecs.
          /// </summary>
          public const string MobileAudioCodecs = "MobileAudioCodecs";      
          public const string MobileVideoCodecs = "MobileVideoCodecs";

          public const string DialPlanTablet = "DialPlanTablet";
          public const string DialPlan = "DialPlan";
          public const string PreferencesScreenTablet = "PreferencesScreenTablet";
          public const string PreferencesScreen = "PreferencesScreen";
          public const string PermissionsScreen = "PermissionsScreen";
          public const string EditRuleTablet = "EditRuleTablet";
          public const string EditRule = "EditRule";

          /// <summary>
          /// EditShortcutKey has no Tablet-suffixed partner, unlike EditRule and SIPDetail.
          /// </summary>
          public const string EditShortcutKey = "EditShortcutKey";
        public const string SIPDetailTablet = "SIPDetailTablet";
          public const string SIPDetail = "SIPDetail";

          public const string AdvancedTablet = "AdvancedTablet";
          public const string Advanced = "Advanced";
          /// <summary>
          /// DialPadTablet and the other screen keys here pair with unsuffixed keys declared
          /// further down, such as DialPad and ContactsScreen.
          /// </summary>
          public const string DialPadTablet = "DialPadTablet";
          public const string ContactsScreenTablet = "ContactsScreenTablet";
          public const string FavoritesScreenTablet = "FavoritesScreenTablet";
          public const string FavoritesScreen = "FavoritesScreen";
          public const string RecentsScreenTablet = "RecentsScreenTablet";
          public const string SettingsScreenTablet = "SettingsScreenTablet";
          public const string MessagingTablet = "MessagingTablet";
          public const string MessageDetailTablet = "MessageDetailTablet";
          public const string MessageDetail = "MessageDetail";
          /// <summary>
          /// MessageDetailEmpty, RecentsDetailEmpty and InCallScreenEmpty are distinct from
          /// MessageDetail, RecentsDetail and InCallScreen.
          /// </summary>
          public const string MessageDetailEmpty = "MessageDetailEmpty";
          public const string InCallScreenTablet = "InCallScreenTablet";
          public const string MultiInCallScreenTablet = "MultiInCallScreenTablet";
          public const string SingleCallTablet = "SingleCallTablet";
          public const string MultiInCallScreen = "MultiInCallScreen";
          public const string MultiCallList = "MultiCallList";
          public const string SelectTransfer = "SelectTransfer";
          public const string MultiSplitList = "MultiSplitList";
          public const string MobileVideo = "MobileVideo";
          /// <summary>
          /// CallStatistics has the same text as DialogNames.CallStatistics.
          /// </summary>
          public const string CallStatistics = "CallStatistics";
          public const string SingleCall = "SingleCall";
          public const string RecentsDetailTablet = "RecentsDetailTablet";
          public const string RecentsDetail = "RecentsDetail";
          public const string RecentsDetailEmpty = "RecentsDetailEmpty";
          public const string InCallScreenEmpty = "InCallScreenEmpty";
          /// <summary>
          /// XmppDetail and XmppDetailTablet form a pair; NewSIPAccount and LogScreen have no
          /// partner.
          /// </summary>
          public const string XmppDetail = "XmppDetail";
        public const string XmppDetailTablet = "XmppDetailTablet";
        public const string NewSIPAccount = "NewSIPAccount";
        public const string LogScreen = "LogScreen";
          /// <summary>
          /// MobileMainView is a separate key from MainView and MainViewTablet.
          /// </summary>
          public const string MobileMainView = "MobileMainView";
          public const string DialPad = "DialPad";
          public const string ContactsScreen = "ContactsScreen";
          public const string RecentsScreen = "RecentsScreen";
          public const string SettingsScreen = "SettingsScreen";
          public const string Messaging = "Messaging";
          /// <summary>
          /// Every room key, and ChatRooms, has a Tablet-suffixed partner.
          /// </summary>
          public const string ChatRoomsTablet = "ChatRoomsTablet";
          public const string ChatRooms = "ChatRooms";
          public const string RoomActionPicker = "RoomActionPicker";
          public const string RoomActionPickerTablet = "RoomActionPickerTablet";
          public const string CreateRoom = "CreateRoom";
          public const string CreateRoomTablet = "CreateRoomTablet";
          public const string RoomDetail = "RoomDetail";
          public const string RoomDetailTablet = "RoomDetailTablet";
          public const string MobileTabsContainer = "MobileTabsContainer";
          /// <summary>
          /// Subscriptions has a Tablet partner; SubscribeNow and PresenceStatusScreen do not.
          /// </summary>
          public const string Subscriptions = "Subscriptions";
          public const string SubscriptionsTablet = "SubscriptionsTablet";
          public const string SubscribeNow = "SubscribeNow";
          public const string PresenceStatusScreen = "PresenceStatusScreen";
          /// <summary>
          /// CustomTabScreen and its Tablet partner close the list.
          /// </summary>
          public const string CustomTabScreen = "CustomTabScreen";
          public const string CustomTabScreenTablet = "CustomTabScreenTablet";
    }

}
