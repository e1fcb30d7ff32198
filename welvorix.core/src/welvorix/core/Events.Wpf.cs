/*
 * Declares the Prism event types, and the two payload classes, that let components exchange data
 * without referencing each other. Each PubSubEvent subclass acts as a key: a component fetches the
 * shared instance with GetEvent<T>() on the event aggregator, publishers call Publish, and
 * subscribers receive the payload. The generic argument fixes the payload type, and the
 * non-generic events carry nothing but the signal itself. UpdateReg and CallUpdate are the
 * payloads built here, and they flow through RegStateNotification and CallStateNotification. The
 * thread notes say which thread each event may be raised from.
 */
using Prism.Events;

using System.Linq;
using WelvoRix;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Prism.Navigation;

namespace WelvoRix.Core
{
    /// <summary>
    /// Payload for RegStateNotification: a display state for one profile, identified by its integer
    /// profile value, with an optional error code.
    /// </summary>
    public class UpdateReg
    {
        /// <summary>
        /// Use this constructor when there is an error code; the code is stored as given, with no
        /// range check.
        /// </summary>
        public UpdateReg(RegistrationDisplayState state, int profile, int error)
        {
            _state = state;
            _profile = profile;
            _error = error;
        }

        /// <summary>
        /// Without an error code, _error is set to -1, so UpdateReg(state, 2) gives _profile 2 and
        /// _error -1.
        /// </summary>
        public UpdateReg(RegistrationDisplayState state, int profile)
        {
            _state = state;
            _profile = profile;
            _error = -1;
        }

        /// <summary>
        /// The fields are public and mutable, and every subscriber receives the same object, so a
        /// change made by one subscriber is seen by those that run after it.
        /// </summary>
        public RegistrationDisplayState _state;
        public int _profile;
        public int _error;
    }

    /// <summary>
    /// Payload for CallStateNotification, pairing a call's display state and info with its integer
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
        /// No constructor sets _error, so it stays 0 unless a publisher assigns it afterwards;
        /// there is no -1 default as in UpdateReg.
        /// </summary>
        public int _error;
    }

    // Note - UI thread required
    public class ProductNameUpdateNotification : PubSubEvent<string> { }
    /// <summary>
    /// Events with no generic argument carry no payload: Publish() takes no arguments, and
    /// subscribers register an Action with no parameters.
    /// </summary>
    public class DismissSoftKeyboardEvent : PubSubEvent { }
    public class EnableProximityEvent : PubSubEvent { }
    public class UnregisterCallScreenEvent : PubSubEvent { }
    public class DisableProximityEvent : PubSubEvent { }
    public class ViewModeNotification : PubSubEvent<string> { }
    public class VideoPauseEvent : PubSubEvent<bool> { }
    public class NavigateMultiCallListEvent : PubSubEvent { }
    public class NavigateMobileTabsContainer : PubSubEvent { }
    /// <summary>
    /// The payload is a Prism NavigationParameters collection of named values, handed unchanged to
    /// each subscriber.
    /// </summary>
    public class NavigateMultiSplitListEvent : PubSubEvent<NavigationParameters> { }
    public class NavigateMultiInCallScreen : PubSubEvent<NavigationParameters> { }
    public class SaveProfilesEvent : PubSubEvent { }

    // Note - UI thread required
    public class UpdateLogoNotification : PubSubEvent<string> { }
    public class UpdateAboutImageNotification : PubSubEvent<string> { }
    public class RefreshAccountInfo : PubSubEvent { }

    // Note - UI thread required
    public class LogInfoEvent : PubSubEvent<string> { }
    /// <summary>
    /// Under Prism's default subscription option, handlers run on the thread that calls Publish, so
    /// the UI-thread notes bind the publisher.
    /// </summary>
    public class WideViewNotification : PubSubEvent<bool> { }
    public class RegStateNotification : PubSubEvent<UpdateReg> { }
    public class CallStateNotification : PubSubEvent<CallUpdate> { }
    public class UpdateHelpLinks : PubSubEvent<HelpLink> { }
    public class ClearHelpLinks : PubSubEvent { }
    public class DismissImportContacts : PubSubEvent { }
    public class UpdateDisplayStateNotification : PubSubEvent { }

    // MacOS
    public class UpdateOverlayIconNotification : PubSubEvent { }
    public class ClearMissedCallCount : PubSubEvent { }
    public class ClearMissedMessageCount : PubSubEvent { }

    /// <summary>
    /// The payload is a string-keyed dictionary of untyped values; subscribers cast each entry, and
    /// reading a missing key through the indexer throws KeyNotFoundException.
    /// </summary>
    public class UpdateExternalSip : PubSubEvent<Dictionary<string, object>> { }

    // Creation
    public class OutgoingCallCreated : PubSubEvent<CallDisplayInfo> { }
    public class TeluriNotification : PubSubEvent<string> { }
    public class PushIncomingCallCreated : PubSubEvent { }
    public class CancelNotifications : PubSubEvent { }
    public class IncomingCallCreated : PubSubEvent<CallDisplayInfo> { }

    // Notifications 
    public class VoicemailNotification : PubSubEvent<AccountInfo>
    {
        /// <summary>
        /// The empty public constructor behaves like the implicit default one; GetEvent&lt;T&gt;()
        /// needs a parameterless constructor to build the single instance on first request.
        /// </summary>
        public VoicemailNotification() { }
    }

    public class MissedCallNotification : PubSubEvent<MissedCallInfo>
    {
        public MissedCallNotification() { }
    }

    public class IncomingMessageNotification : PubSubEvent<TextMessageNotification>
    {
        public IncomingMessageNotification() { }
    }

    public class EndCallNotification : PubSubEvent<CallDisplayInfo>
    {
        public EndCallNotification() { }
    }

    /// <summary>
    /// Unlike the neighbouring call events, this one carries a plain string rather than a
    /// CallDisplayInfo.
    /// </summary>
    public class StartCallNotification : PubSubEvent<string>
    {
        public StartCallNotification() { }
    }

    public class DeclineCallNotification : PubSubEvent<CallDisplayInfo>
    {
        public DeclineCallNotification() { }
    }

    public class RestartVideoNotification : PubSubEvent { }
    public class VideoResizeNotification : PubSubEvent<bool> { }
    public class FavoriteNotification : PubSubEvent {}
    public class NavigateAddContact : PubSubEvent {}
    public class RefreshContacts: PubSubEvent { }
    // stack update
    public class RefreshContactsAdd : PubSubEvent<PersonModel> { }
    public class RefreshContactsDelete : PubSubEvent<PersonModel> { }

    // groups
    public class NewGroupCreateEvent : PubSubEvent { }
    public class ImportContactsEvent : PubSubEvent { }
    public class SaveGroupEvent : PubSubEvent<string> { }

    /// <summary>
    /// Each dock has its own boolean event, so each one is signalled independently of the others.
    /// </summary>
    public class ContactsDockNotification : PubSubEvent<bool> { }
    public class FavouritesDockNotification : PubSubEvent<bool> { }
    public class RecentsDockNotification : PubSubEvent<bool> { }

    public class VideoEndCallNotification : PubSubEvent<CallDisplayInfo>
    {
        public VideoEndCallNotification() { }
    }

    public class VideoStatsNotification : PubSubEvent<InteropVideoStats>
    {
        public VideoStatsNotification() { }
    }

    // workaround for callin event loop, needed for android
    // UI thread required
    public class CallLogNotification : PubSubEvent<CallDisplayInfo>
    {
        public CallLogNotification() { }
    }

    // workaround for callin event loop, needed for android
    // UI thread required
    public class IncallTimerNotification : PubSubEvent<CallDisplayInfo>
    {
        /// <summary>
        /// CallLogNotification, IncallTimerNotification and RecordCallTimerNotification share one
        /// payload type but are distinct keys, so subscribers to one never receive publications of
        /// the others.
        /// </summary>
        public IncallTimerNotification() { }
    }

    // workaround for callin event loop, needed for android
    // UI thread required
    public class RecordCallTimerNotification : PubSubEvent<CallDisplayInfo>
    {
        public RecordCallTimerNotification() { }
    }

    public class LaunchVideoViewNotification : PubSubEvent<CallDisplayInfo>
    {
        public LaunchVideoViewNotification() { }
    }

    public class SendRenderNotification : PubSubEvent<CallDisplayInfo>
    {
        public SendRenderNotification() { }
    }

    /// <summary>
    /// Three events share the VideoSize payload, and only the event type tells them apart.
    /// </summary>
    public class VideoWindowResize : PubSubEvent<VideoSize>
    {
        public VideoWindowResize() { }
    }

    public class VideoButtonsResize : PubSubEvent<VideoSize>
    {
        public VideoButtonsResize() { }
    }

    public class SetVideoWindowSize : PubSubEvent<VideoSize>
    {
        public SetVideoWindowSize() { }
    }

    public class LocalVideoWindowActive : PubSubEvent<RenderInfo>
    {
        public LocalVideoWindowActive() { }
    }

    /// <summary>
    /// The payload is the ratio as a double; a zero or non-finite value is passed on unchecked.
    /// </summary>
    public class RemoteVideoAspectRatioChanged : PubSubEvent<double>
    {
        public RemoteVideoAspectRatioChanged() { }
    }

    public class RenderHandleNotification : PubSubEvent<VideoRenderInfo>
    {
        public RenderHandleNotification() { }
    }

    public class RestartLocalRender : PubSubEvent<RenderInfo>
    {
        public RestartLocalRender() { }
    }
    public class TestRenderHandleNotification : PubSubEvent<TestVideoRenderInfo>
    {
        public TestRenderHandleNotification() { }
    }

    /// <summary>
    /// The empty body adds nothing to PubSubEvent; the type serves only as a distinct key.
    /// </summary>
    public class SipStackStarted : PubSubEvent
    {

    }

    public class QuitApplication : PubSubEvent
    {

    }

    public class CheckForUpdatesEvent : PubSubEvent
    {

    }

    public class UpdateShortcutEvent : PubSubEvent
    {

    }

    // Note - UI thread required
    public class ReadyExitApplication : PubSubEvent { }

    // Set initial Reg State - UI thread required
    public class InitRegState : PubSubEvent { }

    /// <summary>
    /// The payload is a MediaDeviceInfo, while AudioDeviceChanged below carries none.
    /// </summary>
    public class AudioDetectEvent : PubSubEvent<MediaDeviceInfo>
    {
        public AudioDetectEvent() { }
    }

    public class AudioDeviceChanged : PubSubEvent { }
    public class SaveSettingsEvent : PubSubEvent { }
    public class RefreshRecents : PubSubEvent { }

    // Note - Worker thread only
    public class SendIncomingMessageToast : PubSubEvent<MessageSummary>
    {
        public SendIncomingMessageToast() { }
    }

    public class NavigateMessageDetail : PubSubEvent { }

    /// <summary>
    /// Incoming and outgoing messages both carry a TextMessage, and the event subscribed to gives
    /// the direction.
    /// </summary>
    public class IncomingMessageReceived : PubSubEvent<TextMessage>
    {
        public IncomingMessageReceived() { }
    }

    public class OutgoingMessageReceived : PubSubEvent<TextMessage>
    {
        public OutgoingMessageReceived() { }
    }

    public class UpdateMessageSummary : PubSubEvent<MessageSummary>
    {
        public UpdateMessageSummary() { }
    }

    // Note - Worker thread only
    public class DefaultProfileEvent : PubSubEvent<AccountInfo>
    {
        /// <summary>
        /// The payload is an AccountInfo, while SetDefautAccountEvent below carries a Profile.
        /// </summary>
        public DefaultProfileEvent() { }
    }

    // Note - Worker thread only
    public class SetDefautAccountEvent : PubSubEvent<Profile>
    {
        public SetDefautAccountEvent() { }
    }

    public class ShowCallScreenNotification : PubSubEvent<CallDisplayInfo>
    {
        public ShowCallScreenNotification() { }
    }

    /// <summary>
    /// GetPeakValue, GetSoundOutputValue and SendVolume carry a float and GetSpeaker an int;
    /// despite the Get prefix these values are published, because a PubSubEvent returns nothing to
    /// its publisher.
    /// </summary>
    public class GetPeakValue : PubSubEvent<float>
    {
        public GetPeakValue() { }
    }

    public class GetSoundOutputValue : PubSubEvent<float>
    {
        public GetSoundOutputValue() { }
    }

    public class GetSpeaker : PubSubEvent<int>
    {
        public GetSpeaker() { }
    }

    public class SendVolume : PubSubEvent<float>
    {
        public SendVolume() { }
    }

    /// <summary>
    /// Accepting or declining a call identifies it by a string, not by the integer call id used in
    /// CallUpdate.
    /// </summary>
    public class AcceptCall : PubSubEvent<string>
    {
        public AcceptCall() { }
    }

    public class DeclineCall : PubSubEvent<string>
    {
        public DeclineCall() { }
    }

    public class MuteUnmute : PubSubEvent
    {
        public MuteUnmute() { }
    }

    public class MuteSpeaker : PubSubEvent
    {
        public MuteSpeaker() { }
    }

    public class UpdateCallsEvent : PubSubEvent
    {
        public UpdateCallsEvent() { }
    }

    public class LaunchAccounts : PubSubEvent
    {
        public LaunchAccounts() { }
    }

    public class SavePreferences : PubSubEvent
    {
        public SavePreferences() { }
    }

    /// <summary>
    /// The payload is typed object, so any value or null can be published and subscribers must test
    /// its runtime type.
    /// </summary>
    public class ShowMainScreenNotification : PubSubEvent<object>
    {
        public ShowMainScreenNotification() { }
    }

    // Set initial SIP stack config - UI thread required
    public class SIPConfigInit : PubSubEvent { }

    // Ok to raise from any thread
    public class AddProfile : PubSubEvent<Profile>
    {
        public AddProfile() { }
    }

    // UI thread required
    public class HandleServerResponse : PubSubEvent<ParseServerData>
    {
        public HandleServerResponse() { }
    }

    // Ok to raise from any thread
    public class DeleteProfileEvent : PubSubEvent<Profile>
    {
        public DeleteProfileEvent() { }
    }

    public class DeleteRuleEvent : PubSubEvent<DialRule>
    {
        public DeleteRuleEvent() { }
    }

    public class HandleProvisionedAccounts : PubSubEvent { };
    public class DeleteSipAccounts : PubSubEvent { };

    public class SignInResultEvent : PubSubEvent<bool> { }
    public class EnterSendMessage : PubSubEvent<string> { }
    public class MuteSyncEvent : PubSubEvent<bool> { }
    public class ShowLicenseError : PubSubEvent<string> { }
    public class DisplayStateEvent : PubSubEvent<AccountInfo> { }
    public class ShowErrorMessageEvent : PubSubEvent<string> { }
    /// <summary>
    /// ShowErrorMessageEvent and ShowBasicErrorMessageEvent both carry a string; they differ only
    /// as keys, so each reaches only its own subscribers.
    /// </summary>
    public class ShowBasicErrorMessageEvent : PubSubEvent<string> { }
    public class LaunchMessaging : PubSubEvent<MessageSummary> { }
    public class SetSelectedMessageEvent : PubSubEvent<MessageSummary> { }
    public class LaunchNewMessage : PubSubEvent<PersonModel> { }
    public class UpdateBLFStatus : PubSubEvent<PersonModel> { }
    public class LaunchRecentsNewMessage : PubSubEvent<CallSummary> { }
    public class DeletedRecentsFileEvent: PubSubEvent<CallDetail> { }
    public class LanguageChangedEvent : PubSubEvent { }
    public class RefreshMenuStringsEvent : PubSubEvent { }
    public class SetCheckedStateKeypadEvent : PubSubEvent { }
    public class SetCheckedStateMessagingEvent : PubSubEvent { }
    public class SetCheckedStateContactsEvent : PubSubEvent { }
    public class EndCallMobileEvent : PubSubEvent { }

    public class AccountDetailsEvent : PubSubEvent<string> { }
    public class ShowContactsFavouritesEvent : PubSubEvent { }
    public class ShowContactsFavouritesTabEvent : PubSubEvent<bool> { }
    public class ShowCallBarButtonEvent : PubSubEvent { }
    public class HideCallBarButtonEvent : PubSubEvent { }

    public class RefreshMessagesEvent : PubSubEvent { }
    public class RefreshGroupsEvent : PubSubEvent { }
    public class RewriteSummaryNamesEvent : PubSubEvent<string> { }
    /// <summary>
    /// These events carry object payloads, so publisher and subscriber must agree on the real type;
    /// a wrong cast in a subscriber throws InvalidCastException.
    /// </summary>
    public class DeleteContactEvent : PubSubEvent<object> { }
    public class DisplayErrorEvent : PubSubEvent<object> { }
    public class DeleteCallSummaryEvent : PubSubEvent<CallSummary> { }
    public class DeleteAccountEvent : PubSubEvent<object> { }
    public class DeleteGroupEvent : PubSubEvent<object> { }
    public class RenameGroupEvent : PubSubEvent<object> { }
    public class NewGroupEvent : PubSubEvent<object> { }
    public class SetOverlayIcon : PubSubEvent<OverlayIconType> { }
    public class MainWindowsLoaded : PubSubEvent { }
    public class InitVideoCodecs : PubSubEvent { }

    public class MacOSHandleURlEventProvisioning : PubSubEvent { }
    public class NavigateToSipLoginEvent : PubSubEvent { }
    /// <summary>
    /// Signal-only event; publishing it while nothing is subscribed does nothing.
    /// </summary>
    public class EnableMessagingEvent : PubSubEvent { }
}
