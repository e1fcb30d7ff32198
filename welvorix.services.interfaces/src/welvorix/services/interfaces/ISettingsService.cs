/*
 * Contract for the app's stored settings: SIP and XMPP profiles, call and message summaries,
 * preferences, config, codec views, dial rules and help links. It also lists camera, playout and
 * record devices. Collections are ObservableCollection, so bound views get change notifications
 * when items are added or removed.
 */
namespace welvorix.services.interfaces;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using welvorix.core;

public interface ISettingsService
{
    IInitialCredentialsProvider CredentialsProvider();
    IAppConfiguration AppConfig();
    ObservableCollection<Profile> SIPAccounts { get; set; }
    Dictionary<int, List<int>> PushProfileList { get; set; }
    /// <summary>
    /// This looks a profile up by id, while ActiveProfile takes no argument.
    /// </summary>
    Profile GetProfile(int profileId);
    Profile ActiveProfile();
    ObservableCollection<CallSummary> CallSummaries { get; set; }
    ObservableCollection<MessageSummary> MessageSummaries { get; set; }
    ObservableCollection<Preferences> UserPreferences { get; set; }
    ObservableCollection<Config> Config { get; set; }
    void UpdateShortcutKey(ShortcutKey key);
    void UpdatePreferences(Preferences p);
    void UpdateConfig(Config c);
    void UpdateDialRule(DialRule rule);
    void UpdateAudioCodecView(AudioCodecView codec);
    void UpdateAudioMobileCodecView(AudioMobileCodecView codec);
    void UpdateVideoCodecView(VideoCodecView codec);
    void UpdateVideoMobileCodecView(VideoMobileCodecView codec);
    void UpdateSIPAccount(Profile p);
    void UpdateMessageSummary(MessageSummary summary);
    void RemoveMessageSummary(MessageSummary cs);
    void UpdateCallSummary(CallSummary summary);
    void UpdateCallDetail(CallDetail detail);
    void RemoveHelpLink(HelpLink h);
    void RemoveDialRule(DialRule rule);
    void UpdateHelpLink(HelpLink h);
    void AddHelpLink(HelpLink h);
    void RemoveAudioCodecView(AudioCodecView codec);
    void RemoveAudioMobileCodecView(AudioMobileCodecView codec);
    /// <summary>
    /// This and RemoveVideoCodecs remove codecs in bulk for one profile id, unlike the per-item
    /// view removals.
    /// </summary>
    void RemoveAudioCodecs(int profileId);
    void RemoveVideoCodecView(VideoCodecView codec);
    void RemoveVideoMobileCodecView(VideoMobileCodecView codec);
    void RemoveVideoCodecs(int profileId);
    void RemoveCallSummaries();
    void RemoveCallSummary(CallSummary cs);
    void RemoveSIPAccount(Profile p);

    ObservableCollection<XmppProfile> XmppProfiles { get; set; }
    void UpdateXmppProfile(XmppProfile p);
    void RemoveXmppProfile(XmppProfile p);

    /// <summary>
    /// The device getters return void and take the caller's collection as their target instead of
    /// returning a new one.
    /// </summary>
    void GetCameraDevices(ObservableCollection<MediaDeviceInfo> mdi);
    void GetPlayoutDevices(ObservableCollection<MediaDeviceInfo> mdi);
    void GetRecordDevices(ObservableCollection<MediaDeviceInfo> mdi);
    List<VideoResolution> GetCameraSupportedResolutions(int mediaIndex);
}
