/*
 * Declares the message types that parts of the application exchange through Prism's event
 * aggregator, plus the payload classes some of them carry. Each PubSubEvent subclass is an empty
 * marker: publishers and subscribers look the event up by its type, and the generic argument, if
 * any, fixes the payload handed to Publish and to every subscriber callback. UpdateReg and
 * CallUpdate carry registration and call state as public fields, and the Xmpp classes carry
 * connection, message, receipt, chat-state and group-chat room data tagged with a profile id.
 * XmppRoomInfo alone holds logic, deriving a room name from its JID when none is set.
 */
using Prism.Events;
using Prism.Navigation;
using System.Collections.Generic;

namespace welvorix.core
{
    #nullable enable
    /// <summary>
    /// Payload for RegStateNotification: a registration display state, the profile it belongs to
    /// and an error code, all in public mutable fields that the constructors fill.
    /// </summary>
    public class UpdateReg
    {
        public UpdateReg(RegistrationDisplayState state, int profile, int error)
        {
            _state = state;
            _profile = profile;
            _error = error;
        }
        /// <summary>
        /// Without an error argument the error code becomes -1; a caller passing -1 to the
        /// three-argument constructor produces an identical object, so subscribers cannot tell the
        /// two apart.
        /// </summary>
        public UpdateReg(RegistrationDisplayState state, int profile)
        {
            _state = state;
            _profile = profile;
            _error = -1;
        }

        /// <summary>
        /// Prism hands the same payload instance to each subscriber, so writing to these fields in
        /// one handler changes what later handlers read.
        /// </summary>
        public RegistrationDisplayState _state;
        public int _profile;
        public int _error;

    }

    /// <summary>
    /// Payload for CallStateNotification, tying a call display state and its CallDisplayInfo to a
    /// call id.
    /// </summary>
    public class CallUpdate
    {
        public CallUpdate(CallDisplayState state, CallDisplayInfo info, int callId)
        {
            _state = state;
            _info = info;
            _callId = callId;
        }

        public CallDisplayState _state;
        public CallDisplayInfo _info;
        public int _callId;
        /// <summary>
        /// The constructor never sets this, so it stays 0 unless assigned afterwards, unlike
        /// UpdateReg, whose short constructor uses -1.
        /// </summary>
        public int _error = 0;
    }

    #nullable disable

    /// <summary>
    /// Event types with a single string, bool, int, float or double argument pass that value as
    /// payload; those deriving from the non-generic PubSubEvent carry nothing and act as bare
    /// signals.
    /// </summary>
    public class ProductNameUpdateNotification : PubSubEvent<string> { };

    public class DismissSoftKeyboardEvent : PubSubEvent { }

    public class LinkDesktopEvent : PubSubEvent { }

    public class EnableProximityEvent : PubSubEvent { }

    public class UnregisterCallScreenEvent : PubSubEvent { }

    public class DisableProximityEvent : PubSubEvent { }

    public class ViewModeNotification : PubSubEvent<string> { };

    public class VideoPauseEvent : PubSubEvent<bool> { };

    public class NavigateMultiCallListEvent : PubSubEvent { };

    public class NavigateMobileTabsContainer : PubSubEvent { };

    /// <summary>
    /// These two navigation events carry Prism NavigationParameters, which is what the
    /// Prism.Navigation import is used for.
    /// </summary>
    public class NavigateMultiSplitListEvent : PubSubEvent<NavigationParameters> { };

    public class NavigateMultiInCallScreen : PubSubEvent<NavigationParameters> { };

    public class SaveProfilesEvent : PubSubEvent { };

    public class UpdateLogoNotification : PubSubEvent<string> { };

    public class UpdateAboutImageNotification : PubSubEvent<string> { };

    public class RefreshAccountInfo : PubSubEvent { };

    public class LogInfoEvent : PubSubEvent<string> { };

    public class WideViewNotification : PubSubEvent<bool> { };

    /// <summary>
    /// RegStateNotification and CallStateNotification are the events that carry the UpdateReg and
    /// CallUpdate payloads declared above.
    /// </summary>
    public class RegStateNotification : PubSubEvent<UpdateReg> { };

    public class CallStateNotification : PubSubEvent<CallUpdate> { };

    public class UpdateHelpLinks : PubSubEvent<HelpLink> { };

    public class ClearHelpLinks : PubSubEvent { };

    public class DismissImportContacts : PubSubEvent { }

    public class UpdateDisplayStateNotification : PubSubEvent { };

    public class UpdateOverlayIconNotification : PubSubEvent { };

    public class ClearMissedCallCount : PubSubEvent { };

    public class ClearMissedMessageCount : PubSubEvent { };

    /// <summary>
    /// The payload is a string-keyed dictionary of untyped values, so publisher and subscribers
    /// must agree on keys and value types; nothing here checks them.
    /// </summary>
    public class UpdateExternalSip : PubSubEvent<Dictionary<string, object>> { };

    public class OutgoingCallCreated : PubSubEvent<CallDisplayInfo> { };

    public class TeluriNotification : PubSubEvent<string> { };

    public class PushIncomingCallCreated : PubSubEvent { };

    public class CancelNotifications : PubSubEvent { };

    public class AppInForeground : PubSubEvent { };

    public class IncomingCallCreated : PubSubEvent<CallDisplayInfo> { };

    /// <summary>
    /// VoicemailNotification passes the AccountInfo object itself, so subscribers see its current
    /// property values and can listen to its PropertyChanged.
    /// </summary>
    public class VoicemailNotification : PubSubEvent<AccountInfo> { };

    public class MissedCallNotification : PubSubEvent<MissedCallInfo> { };

    public class IncomingMessageNotification : PubSubEvent<TextMessageNotification> { };

    public class EndCallNotification : PubSubEvent<CallDisplayInfo> { };

    public class StartCallNotification : PubSubEvent<string> { };

    public class DeclineCallNotification : PubSubEvent<CallDisplayInfo> { };

    public class RestartVideoNotification : PubSubEvent { };

    public class VideoResizeNotification : PubSubEvent<bool> { };

    public class FavoriteNotification : PubSubEvent { };

    public class NavigateAddContact : PubSubEvent { };

    public class RefreshContacts : PubSubEvent { };
    /// <summary>
    /// RefreshContacts is a bare signal, while the Add and Delete variants each carry a
    /// PersonModel.
    /// </summary>
    public class RefreshContactsAdd : PubSubEvent<PersonModel> { };

    public class RefreshContactsDelete : PubSubEvent<PersonModel> { };

    public class NewGroupCreateEvent : PubSubEvent { };

    public class ImportContactsEvent : PubSubEvent { };

    public class SaveGroupEvent : PubSubEvent<string> { };

    public class ContactsDockNotification : PubSubEvent<bool> { }

    public class FavouritesDockNotification : PubSubEvent<bool> { }

    public class RecentsDockNotification : PubSubEvent<bool> { }

    public class VideoEndCallNotification : PubSubEvent<CallDisplayInfo> { };

    public class VideoStatsNotification : PubSubEvent<InteropVideoStats> { };

    public class CallLogNotification : PubSubEvent<CallDisplayInfo> { };

    public class IncallTimerNotification : PubSubEvent<CallDisplayInfo> { };

    public class RecordCallTimerNotification : PubSubEvent<CallDisplayInfo> { };

    public class LaunchVideoViewNotification : PubSubEvent<CallDisplayInfo> { };

    public class SendRenderNotification : PubSubEvent<CallDisplayInfo> { };

    public class VideoWindowResize : PubSubEvent<VideoSize> { };

    public class ShowVideoSettingsEvent : PubSubEvent<int> { };

    public class VideoButtonsResize : PubSubEvent<VideoSize> { };

    public class SetVideoWindowSize : PubSubEvent<VideoSize> { };

    public class LocalVideoWindowActive : PubSubEvent<RenderInfo> { };

    public class RemoteVideoAspectRatioChanged : PubSubEvent<double> { };

    public class RenderHandleNotification : PubSubEvent<VideoRenderInfo> { };

    public class RestartLocalRender : PubSubEvent<RenderInfo> { };

    public class TestRenderHandleNotification : PubSubEvent<TestVideoRenderInfo> { };

    public class SipStackStarted : PubSubEvent { };

    public class QuitApplication : PubSubEvent { };
    public class CheckForUpdatesEvent : PubSubEvent { };
    public class UpdateShortcutEvent : PubSubEvent { };

    public class ReadyExitApplication : PubSubEvent { };

    public class InitRegState : PubSubEvent { };

    public class AudioDetectEvent : PubSubEvent<MediaDeviceInfo> { };

    public class AudioDeviceChanged : PubSubEvent { };

    public class SipLogSettingChanged : PubSubEvent { };

    public class SaveSettingsEvent : PubSubEvent { };

    public class RefreshRecents : PubSubEvent { };

    public class SendIncomingMessageToast : PubSubEvent<MessageSummary> { };

    public class NavigateMessageDetail : PubSubEvent { };

    public class IncomingMessageReceived : PubSubEvent<TextMessage> { };

    public class OutgoingMessageReceived : PubSubEvent<TextMessage> { };

    public class UpdateMessageSummary : PubSubEvent<MessageSummary> { };

    /// <summary>
    /// DefaultProfileEvent carries an AccountInfo while SetDefautAccountEvent carries a Profile;
    /// subscribers to one receive nothing published on the other.
    /// </summary>
    public class DefaultProfileEvent : PubSubEvent<AccountInfo> { };

    public class SetDefautAccountEvent : PubSubEvent<Profile> { };

    public class ShowCallScreenNotification : PubSubEvent<CallDisplayInfo> { };

    public class GetPeakValue : PubSubEvent<float> { };

    public class GetSoundOutputValue: PubSubEvent<float> { };

    public class GetSpeaker: PubSubEvent<int> { };

    public class SendVolume : PubSubEvent<float> { };

    public class AcceptCall: PubSubEvent<string> { }

    public class DeclineCall: PubSubEvent<string> { }

    public class MuteUnmute: PubSubEvent { }

    public class MuteSpeaker : PubSubEvent { }

    public class UpdateCallsEvent : PubSubEvent { }

    public class LaunchAccounts : PubSubEvent { }

    public class SavePreferences : PubSubEvent { }
    /// <summary>
    /// The payload is typed as object, so any value can be published and subscribers must cast it
    /// themselves.
    /// </summary>
    public class ShowMainScreenNotification : PubSubEvent<object> { };

    public class SIPConfigInit : PubSubEvent { }
    public class AddProfile : PubSubEvent<Profile> { }

    public class HandleServerResponse : PubSubEvent<ParseServerData> { }

    public class DeleteProfileEvent : PubSubEvent<Profile> { }

    public class DeleteRuleEvent : PubSubEvent<DialRule> { }

    public class HandleProvisionedAccounts: PubSubEvent { }

    public class DeleteSipAccounts: PubSubEvent { }

    #region Mobile Events

    // events for android / ios mobile app
    public class SignInResultEvent: PubSubEvent<bool> { }

    public class EnterSendMessage :PubSubEvent<string> { }

    public class MuteSyncEvent : PubSubEvent<bool> { }

    public class ShowLicenseError : PubSubEvent<string> { }

    public class DisplayStateEvent : PubSubEvent<AccountInfo> { }

    #endregion

    // display error events
    public class ShowErrorMessageEvent : PubSubEvent<string> { }
    public class ShowBasicErrorMessageEvent : PubSubEvent<string> { }


    // messaging events
    public class LaunchMessaging : PubSubEvent<MessageSummary> { }

    public class SetSelectedMessageEvent: PubSubEvent<MessageSummary> { }

    public class LaunchNewMessage : PubSubEvent<PersonModel> { }

    public class UpdateBLFStatus : PubSubEvent<PersonModel> { }
    public class UpdatePresenceStatus : PubSubEvent<PersonModel> { }


    // show messaging from recents call screen
    public class LaunchRecentsNewMessage : PubSubEvent<CallSummary> { }

    public class DeletedRecentsFileEvent : PubSubEvent<CallDetail> { }

    // localisation events
    public class LanguageChangedEvent : PubSubEvent<string> { }
    public class RefreshMenuStringsEvent : PubSubEvent { }

    public class SetCheckedStateKeypadEvent : PubSubEvent { }
    public class SetCheckedStateMessagingEvent : PubSubEvent { }
    public class SetCheckedStateContactsEvent : PubSubEvent { }

    public class EndCallMobileEvent : PubSubEvent { }

    public class AccountDetailsEvent : PubSubEvent<string> { }

    public class ShowContactsFavouritesEvent: PubSubEvent { }

    public class ShowContactsFavouritesTabEvent: PubSubEvent<bool> { }

    public class ShowCallBarButtonEvent : PubSubEvent { }

    public class HideCallBarButtonEvent : PubSubEvent { }

    public class RefreshMessagesEvent: PubSubEvent { }

    public class RefreshGroupsEvent: PubSubEvent { }

    public class RewriteSummaryNamesEvent: PubSubEvent<string> { }

    /// <summary>
    /// Most events from here through NewGroupEvent also take object payloads, giving no
    /// compile-time check that publisher and subscriber agree on the type; DeleteCallSummaryEvent
    /// is the exception, carrying a CallSummary.
    /// </summary>
    public class DeleteContactEvent : PubSubEvent<object> { }

    public class DisplayErrorEvent : PubSubEvent<object> { }

    public class DeleteCallSummaryEvent : PubSubEvent<CallSummary> { }

    public class DeleteAccountEvent : PubSubEvent<object> { }

    public class DeleteGroupEvent : PubSubEvent<object> { }

    public class RenameGroupEvent : PubSubEvent<object> { }

    public class NewGroupEvent : PubSubEvent<object> { }

    public class SetOverlayIcon : PubSubEvent<OverlayIconType>  { }

    public class MainWindowsLoaded : PubSubEvent { };

    public class InitVideoCodecs : PubSubEvent { }

    public class MacOSHandleURlEventProvisioning : PubSubEvent { }

    // Events for going straight back to SIP login screens

    public class NavigateToSipLoginEvent : PubSubEvent { }

    public class EnableMessagingEvent : PubSubEvent { };

    // XMPP Events
    public class XmppConnectionStateEvent : PubSubEvent<XmppConnectionInfo> { };

    /// <summary>
    /// Payload for XmppConnectionStateEvent: which profile's connection changed, whether it is now
    /// connected, and an error code as a plain integer.
    /// </summary>
    public class XmppConnectionInfo
    {
        public int ProfileId { get; set; }
        public bool Connected { get; set; }
        public int ErrorCode { get; set; }
    }

    public class IncomingXmppMessageNotification : PubSubEvent<XmppMessageInfo> { };

    public class XmppDeliveryReceiptEvent : PubSubEvent<XmppReceiptInfo> { };
    public class XmppChatStateChangedEvent : PubSubEvent<XmppChatStateInfo> { };

    /// <summary>
    /// Payload for IncomingXmppMessageNotification; every string property starts as an empty
    /// string, so an unset field reads as "" rather than null unless a publisher assigns null.
    /// </summary>
    public class XmppMessageInfo
    {
        public int ProfileId { get; set; }
        public string FromJid { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string MessageId { get; set; } = string.Empty;
        public string ThreadId { get; set; } = string.Empty;
        public string ServerStanzaId { get; set; } = string.Empty;
    }

    /// <summary>
    /// Payload for XmppDeliveryReceiptEvent, naming the sender JID and a message id.
    /// </summary>
    public class XmppReceiptInfo
    {
        public int ProfileId { get; set; }
        public string FromJid { get; set; } = string.Empty;
        public string MessageId { get; set; } = string.Empty;
    }

    /// <summary>
    /// Payload for XmppChatStateChangedEvent; State holds the enum's default value until a
    /// publisher sets it.
    /// </summary>
    public class XmppChatStateInfo
    {
        public int ProfileId { get; set; }
        public string FromJid { get; set; } = string.Empty;
        public XmppChatState State { get; set; }
    }

    // XMPP Group Chat Events
    public class IncomingGroupMessageEvent : PubSubEvent<XmppGroupMessageInfo> { }

    /// <summary>
    /// Joined, left and, further down, created room events all share the XmppRoomInfo payload, so
    /// each gets the same RoomName fallback.
    /// </summary>
    public class XmppRoomJoinedEvent : PubSubEvent<XmppRoomInfo> { }
    public class XmppRoomLeftEvent : PubSubEvent<XmppRoomInfo> { }
    public class XmppRoomOccupantEvent : PubSubEvent<XmppRoomOccupantInfo> { }
    public class XmppRoomDiscoveredEvent : PubSubEvent<XmppRoomDiscoveryInfo> { }

    /// <summary>
    /// Group message payload; Timestamp is kept as text and is not parsed or validated here.
    /// </summary>
    public class XmppGroupMessageInfo
    {
        public int ProfileId { get; set; }
        public string RoomJid { get; set; } = string.Empty;
        public string FromNick { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string MessageId { get; set; } = string.Empty;
        public string Timestamp { get; set; } = string.Empty;
    }

    public class XmppRoomInfo
    {
        /// <summary>
        /// Backing store for an explicit room name; null or empty means none was given and the
        /// getter derives one.
        /// </summary>
        private string? _roomName;

        public int ProfileId { get; set; }
        public string RoomJid { get; set; } = string.Empty;
        public string RoomName
        {
            get
            {
                // Example: with no name set and RoomJid "team@host", the getter returns "team";
                // with RoomJid "lobby" it returns "lobby" unchanged. Assigning an empty string
                // later restores this fallback.
                if (string.IsNullOrEmpty(_roomName))
                {
                    if (!RoomJid.Contains('@'))
                        return RoomJid;

                    // IndexOf finds the first '@', so only text before it is used; a JID beginning
                    // with '@' yields an empty name.
                    return RoomJid.Substring(0, RoomJid.IndexOf('@'));
                }
                return _roomName;
            }
            set { _roomName = value; }
        }
    }

    /// <summary>
    /// Payload for XmppRoomOccupantEvent; Show and Affiliation are raw integers with no enum or
    /// range check in this class.
    /// </summary>
    public class XmppRoomOccupantInfo
    {
        public int ProfileId { get; set; }
        public string RoomJid { get; set; } = string.Empty;
        public string Nick { get; set; } = string.Empty;
        public int Show { get; set; }
        public int Affiliation { get; set; }
    }

    /// <summary>
    /// Payload for XmppRoomDiscoveredEvent; unlike XmppRoomInfo, RoomName here has no fallback and
    /// stays empty if the publisher never sets it.
    /// </summary>
    public class XmppRoomDiscoveryInfo
    {
        public int ProfileId { get; set; }
        public string RoomJid { get; set; } = string.Empty;
        public string RoomName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Shares XmppRoomInfo with the join and leave events, so subscribers can read RoomName the
    /// same way.
    /// </summary>
    public class XmppRoomCreatedEvent : PubSubEvent<XmppRoomInfo> { }
}
