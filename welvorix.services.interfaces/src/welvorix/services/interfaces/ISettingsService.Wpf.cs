/*
 * Contract for application settings. It holds the SIP accounts, push profile map, call and message
 * summaries, preferences and config as collections, and gives access to the credentials and app
 * configuration. Its update and remove calls mirror IDbContextService, and it adds media device
 * enumeration and selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface ISettingsService
    {
        ObservableCollection<Profile> SIPAccounts { get; set; }

        Dictionary<int, List<int>> PushProfileList { get; set; }

        ObservableCollection<CallSummary> CallSummaries { get; set; }

        ObservableCollection<MessageSummary> MessageSummaries { get; set; }

        ObservableCollection<Preferences> UserPreferences { get; set; }

        ObservableCollection<Config> Config { get; set; }

        IInitialCredentialsProvider CredentialsProvider();
        IAppConfiguration AppConfig();

        Profile GetProfile(int profileId);

        Profile ActiveProfile();

        void UpdateShortcutKey(ShortcutKey key);

        void UpdatePreferences(Preferences p);

        void UpdateConfig(Config c);

        void UpdateDialRule(DialRule rule);

        /// <summary>
        /// Codec method names here end in View, such as UpdateAudioCodecView, where
        /// IDbContextService uses UpdateAudioCodec.
        /// </summary>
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

        void RemoveAudioCodecView(AudioCodecView codec);

        void RemoveAudioMobileCodecView(AudioMobileCodecView codec);

        void RemoveAudioCodecs(int profileId);

        void RemoveVideoCodecView(VideoCodecView codec);

        void RemoveVideoMobileCodecView(VideoMobileCodecView codec);

        void RemoveVideoCodecs(int profileId);

        /// <summary>
        /// RemoveCallSummaries takes no argument, while RemoveCallSummary removes one summary.
        /// </summary>
        void RemoveCallSummaries();

        void RemoveCallSummary(CallSummary cs);

        void RemoveSIPAccount(Profile p);

        /// <summary>
        /// Each device getter fills the ObservableCollection passed in rather than returning one.
        /// </summary>
        void GetCameraDevices(ObservableCollection<MediaDeviceInfo> mdi);

        void GetPlayoutDevices(ObservableCollection<MediaDeviceInfo> mdi);

        void GetRecordDevices(ObservableCollection<MediaDeviceInfo> mdi);
        /// <summary>
        /// Devices are selected by index; SetCameraDevice also takes a quality value.
        /// </summary>
        void SetPlayoutDevice(int index);
        void SetCameraDevice(int quality, int index);
        void SetRecordingDevice(int index);
        /// <summary>
        /// SaveChanges here returns void, unlike the Task returned by
        /// IDbContextService.SaveChanges.
        /// </summary>
        void SaveChanges();
    }
}
