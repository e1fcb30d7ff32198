/*
 * Settings, accounts, history and media-device lists reach the UI through this service, which
 * forwards each request to an IDbContextService or an ISipControl. Device enumeration asks the SIP
 * control for a count, fetches each name by index into a platform-specific struct, and appends a
 * MediaDeviceInfo to a collection the caller supplies. SIP accounts are cached in _sipaccounts,
 * and UpdateSIPAccount and RemoveSIPAccount clear that cache so the next read reloads it. Call
 * summaries, message summaries and XMPP profiles are reread from the database on every get.
 * GetProfile finds an account either by its own id or through PushProfileList, which maps one
 * account id to further ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Prism.Ioc;

using Microsoft.Extensions.Logging;
using System.Runtime.InteropServices;

using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;

using System.Reflection.Metadata;


namespace welvorix.avalonia.Services
{
    public class SettingsService : ISettingsService
    {

        /// <summary>
        /// Filled on the first SIPAccounts get. UpdateSIPAccount and RemoveSIPAccount set it back
        /// to null so the next get reloads it; no other write resets it.
        /// </summary>
        private ObservableCollection<Profile>? _sipaccounts = null;
        private IDbContextService? _database;
        private ISipControl? _sipControl;
        private INativeLogger? _logger;

        private IAppConfiguration _appConfig;
        private IInitialCredentialsProvider _credentialsProvider;
        /// <summary>
        /// The CallSummaries getter is the only place this is assigned, so it stays null when no
        /// database was supplied.
        /// </summary>
        private ObservableCollection<CallSummary>? _callsummaries = null;
        private ObservableCollection<MessageSummary>? _messagesummaries = null;

        private ILogger<ISettingsService>? _log;
        private IStringResource? _stringResource;

        /// <summary>
        /// Maps an account's ProfileId to the extra profile ids that GetProfile resolves to that
        /// same account.
        /// </summary>
        Dictionary<int, List<int>> _mPushProfileList;

        private ObservableCollection<XmppProfile>? _xmppProfiles = null;

        /// <summary>
        /// database and sipControl are nullable. The collection getters return null rather than
        /// querying when no database is given.
        /// </summary>
        public SettingsService(IDbContextService? database,
                               ISipControl? sipControl,
                               IAppConfiguration appConfig,
                               IInitialCredentialsProvider credentialsProvider,
                               IStringResource stringResource,
                               ILogger<ISettingsService> log,
                               INativeLogger logger)
        {

            _database = database;
            _sipControl = sipControl;
            _appConfig = appConfig;
            _credentialsProvider = credentialsProvider;
            _log = log;
            _logger = logger;
            _stringResource = stringResource;
            // Starts empty so that GetProfile can call ContainsKey before any caller has set
            // PushProfileList.
            _mPushProfileList = new Dictionary<int, List<int>>();
        }

        /// <summary>
        /// The setter replaces the whole map, and later GetProfile calls search the new one.
        /// </summary>
        public Dictionary<int, List<int>> PushProfileList
        {
            set { _mPushProfileList = value; }
            get { return _mPushProfileList; }
        }

        public IInitialCredentialsProvider CredentialsProvider()
        {
            return _credentialsProvider;
        }

        public IAppConfiguration AppConfig()
        {
            return _appConfig;
        }

        /// <summary>
        /// Entries are appended and the collection is not cleared first, so calling this twice on
        /// the same collection lists each camera twice.
        /// </summary>
        public void GetCameraDevices(ObservableCollection<MediaDeviceInfo> mci)
        {
            // The count comes from the injected _sipControl, but the names below come from the
            // ISipControl resolved from the container, so indexes 0 to num-1 are passed to that
            // resolved instance.
            int num = NumCameraDevices();

            if (OperatingSystem.IsMacOS())
            {

                var sipControl = ContainerLocator.Container.Resolve<ISipControl>();

                // One struct is reused for every index. CameraDeviceName fills it through ref, and
                // its fields are copied out before the next call overwrites them.
                MacOSDeviceInfo mci_mac = new MacOSDeviceInfo();

                for (int i = 0; i < num; i++)
                {

                    sipControl.CameraDeviceName(i, ref mci_mac);

                    string deviceName = mci_mac.DeviceName ?? string.Empty;

                    // Names starting with "Colorbar", in any letter case, are left out. For native
                    // cameras 0 "Colorbar" and 1 "Webcam", the list gets a single entry with
                    // MediaIndex 1.
                    if (deviceName.StartsWith("Colorbar", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }


                    MediaDeviceInfo mci_result;
                    mci_result = new MediaDeviceInfo();
                    // MediaIndex keeps the native index i rather than the position in mci, so
                    // skipped devices leave gaps that still match the SIP control's numbering.
                    mci_result.MediaIndex = i;
                    mci_result.DeviceName = deviceName;
                    mci_result.UniqueId = mci_mac.UniqueId ?? string.Empty;

                    mci.Add(mci_result);
                }

            }
            else if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {

                var shim = ContainerLocator.Container.Resolve<ISipControl>();

                // On Windows and Linux the struct carries pointers to ANSI strings.
                // Marshal.PtrToStringAnsi copies each into a managed string, and a null pointer
                // gives null, which becomes an empty string.
                WindowsDeviceInfo pal = new WindowsDeviceInfo();

                for (int i = 0; i < num; i++)
                {
                    shim.CameraDeviceName(i, ref pal);

                    string deviceName = Marshal.PtrToStringAnsi(pal.DeviceName) ?? string.Empty;

                    if (deviceName.StartsWith("Colorbar", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    MediaDeviceInfo mci_result;

                    mci_result = new MediaDeviceInfo();

                    mci_result.MediaIndex = i;
                    mci_result.DeviceName = deviceName;
                    mci_result.UniqueId = Marshal.PtrToStringAnsi(pal.UniqueId) ?? string.Empty;

                    mci.Add(mci_result);
                }
            }
        }

        /// <summary>
        /// Follows the same count-then-name loop as GetCameraDevices but lists every playout
        /// device, with no name filter; results are appended to mpd.
        /// </summary>
        public void GetPlayoutDevices(ObservableCollection<MediaDeviceInfo> mpd)
        {
            int num = NumPlayoutDevices();

            if (OperatingSystem.IsMacOS())
            {

                var sipControl = ContainerLocator.Container.Resolve<ISipControl>();

                MacOSDeviceInfo mpd_mac = new MacOSDeviceInfo();

                for (int i = 0; i < num; i++)
                {
                    sipControl.PlayoutDeviceName(i, ref mpd_mac);

                    MediaDeviceInfo mpd_result;

                    mpd_result = new MediaDeviceInfo();

                    mpd_result.MediaIndex = i;
                    mpd_result.DeviceName = mpd_mac.DeviceName ?? string.Empty;
                    mpd_result.UniqueId = mpd_mac.UniqueId ?? string.Empty;

                    mpd.Add(mpd_result);
                }
            }
            else if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {

                var shim = ContainerLocator.Container.Resolve<ISipControl>();

                WindowsDeviceInfo mpd_pal = new WindowsDeviceInfo();

                for (int i = 0; i < num; i++)
                {
                    shim.PlayoutDeviceName(i, ref mpd_pal);

                    MediaDeviceInfo mpd_result;

                    mpd_result = new MediaDeviceInfo();

                    mpd_result.MediaIndex = i;
                    mpd_result.DeviceName = Marshal.PtrToStringAnsi(mpd_pal.DeviceName) ?? string.Empty;
                    mpd_result.UniqueId = Marshal.PtrToStringAnsi(mpd_pal.UniqueId) ?? string.Empty;
                    mpd.Add(mpd_result);
                }
            }
        }

        /// <summary>
        /// Same loop for recording devices: no name filter, results appended to mrd, and MediaIndex
        /// equal to the native index.
        /// </summary>
        public void GetRecordDevices(ObservableCollection<MediaDeviceInfo> mrd)
        {
            int num = NumRecordDevices();

            if (OperatingSystem.IsMacOS())
            {

                var sipControl = ContainerLocator.Container.Resolve<ISipControl>();

                MacOSDeviceInfo mrd_mac = new MacOSDeviceInfo();

                for (int i = 0; i < num; i++)
                {
                    sipControl.RecordDeviceName(i, ref mrd_mac);

                    MediaDeviceInfo mrd_result;

                    mrd_result = new MediaDeviceInfo();

                    mrd_result.MediaIndex = i;
                    mrd_result.DeviceName = mrd_mac.DeviceName ?? string.Empty;
                    mrd_result.UniqueId = mrd_mac.UniqueId ?? string.Empty;
                    mrd.Add(mrd_result);
                }
            }
            else if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
            {

                var shim = ContainerLocator.Container.Resolve<ISipControl>();

                WindowsDeviceInfo mrd_pal = new WindowsDeviceInfo();

                for (int i = 0; i < num; i++)
                {

                    shim.RecordDeviceName(i, ref mrd_pal);

                    MediaDeviceInfo mrd_result;

                    mrd_result = new MediaDeviceInfo();

                    mrd_result.MediaIndex = i;
                    mrd_result.DeviceName = Marshal.PtrToStringAnsi(mrd_pal.DeviceName) ?? string.Empty;
                    mrd_result.UniqueId = Marshal.PtrToStringAnsi(mrd_pal.UniqueId) ?? string.Empty;
                    mrd.Add(mrd_result);
                }
            }
        }

        /// <summary>
        /// Only Windows and Android query the SIP control; every other platform gets an empty list.
        /// </summary>
        public List<VideoResolution> GetCameraSupportedResolutions(int mediaIndex)
        {

            List<VideoResolution> result = new List<VideoResolution>();

            if (!OperatingSystem.IsWindows() && !OperatingSystem.IsAndroid())
            {
                return result;
            }

            // Fixed buffers of 64 entries. The native call receives 64 as the capacity and returns
            // a count, and the loop also stops at 64, so a larger returned count cannot read past
            // the arrays.
            int[] widths = new int[64];
            int[] heights = new int[64];

            int count = _sipControl.GetCameraSupportedResolutions(mediaIndex, 64, widths, heights);

            for (int i = 0; i < count && i < 64; i++)
            {
                result.Add(new VideoResolution(widths[i], heights[i]));
            }

            // Sorts by pixel area, largest first: 1920x1080 (2073600) comes before 1280x720
            // (921600). List.Sort is not stable, so resolutions with equal area may appear in any
            // order.
            result.Sort((a, b) => (b.Width * b.Height).CompareTo(a.Width * a.Height));

            return result;
        }

        private int NumPlayoutDevices()
        {
            return _sipControl.NumPlayoutDevices();
        }

        private int NumCameraDevices()
        {
            return _sipControl.NumCameraDevices();
        }

        private int NumRecordDevices()
        {
            return _sipControl.NumRecordDevices();
        }

        /// <summary>
        /// Loads lazily from the database on the first get and returns the cached collection
        /// afterwards; it returns null when there is no database.
        /// </summary>
        public ObservableCollection<Profile>? SIPAccounts
        {
            get
            {
                if (_sipaccounts == null && _database != null)
                {
                    _sipaccounts = _database.GetSIPAccounts();
                }
                return _sipaccounts;
            }
            // Assignments are discarded, and the same holds for the other collection setters in
            // this class.
            set { }
        }

        public ObservableCollection<Preferences>? UserPreferences
        {
            // No cache: each get asks the database again.
            get { return _database?.GetPreferences(); }
            set { }
        }

        public ObservableCollection<Config>? Config
        {
            get { return _database?.GetConfig(); }
            set { }
        }

        /// <summary>
        /// Reread on every get, so summaries written through UpdateCallSummary appear on the next
        /// read without any cache reset.
        /// </summary>
        public ObservableCollection<CallSummary>? CallSummaries
        {
            get
            {
                if (_database != null)
                {
                    _callsummaries = _database.GetCallSummaries();
                }
                return _callsummaries;
            }
            set { }
        }

        public ObservableCollection<MessageSummary>? MessageSummaries
        {
            get
            {
                if (_database != null)
                {
                    _messagesummaries = _database.GetMessageSummaries();
                }
                return _messagesummaries;
            }
            set { }
        }

        /// <summary>
        /// Accounts are checked in list order. For each one, its PushProfileList entry is tested
        /// first and then its own ProfileId, and the first match wins. With PushProfileList
        /// {1:[5,6]} and accounts 1 and 2, id 6 returns account 1, id 2 returns account 2, and id 9
        /// returns null.
        /// </summary>
        public Profile? GetProfile(int profileId)
        {
            if (SIPAccounts != null)
            {
                foreach (Profile template in SIPAccounts)
                {
                    if (PushProfileList.ContainsKey(template.ProfileId))
                    {
                        List<int> list = PushProfileList[template.ProfileId];

                        foreach (int i in list)
                        {
                            if (i == profileId)
                            {
                                return template;
                            }
                        }
                    }

                    if (template.ProfileId == profileId)
                    {
                        return template;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// If several accounts are flagged active, the loop keeps the last one in the list.
        /// </summary>
        public Profile? ActiveProfile()
        {
            Profile? result = null;

            if (SIPAccounts != null)
            {
                foreach (Profile template in SIPAccounts)
                {
                    if (template.active == true)
                        result = template;
                }

                // if we didn't find an active profile, just default to the first
                // in the list (yes, arbitrary, but this is only if it doesn't find
                // one set to active, and that shouldn't happen)
                if (result == null && SIPAccounts.Count > 0)
                {
                    // The fallback marks the first account active on the in-memory object only;
                    // this method does not save it to the database.
                    result = SIPAccounts.FirstOrDefault();
                    result.active = true;
                }

            }

            return result;
        }

        /// <summary>
        /// This and the following Update/Remove/Add methods pass their argument straight to the
        /// database, with no caching or validation here.
        /// </summary>
        public void UpdateShortcutKey(ShortcutKey key)
        {
            _database.UpdateShortcutKey(key);
        }

        public void UpdatePreferences(Preferences p)
        {
            _database.UpdatePreferences(p);
        }

        public void UpdateConfig(Config c)
        {
            _database.UpdateConfig(c);
        }

        public void RemoveAudioCodecView(AudioCodecView codec)
        {
            _database.RemoveAudioCodec(codec);
        }

        public void RemoveAudioMobileCodecView(AudioMobileCodecView codec)
        {
            _database.RemoveAudioMobileCodec(codec);
        }

        public void RemoveAudioCodecs(int profileId)
        {
            _database.RemoveAudioCodecs(profileId);
        }

        public void RemoveVideoCodecView(VideoCodecView codec)
        {
            _database.RemoveVideoCodec(codec);
        }

        public void RemoveVideoMobileCodecView(VideoMobileCodecView codec)
        {
            _database.RemoveVideoMobileCodec(codec);
        }

        public void RemoveVideoCodecs(int profileId)
        {
            _database.RemoveVideoCodecs(profileId);
        }

        public void UpdateDialRule(DialRule rule)
        {
            _database.UpdateDialRule(rule);
        }

        public void UpdateAudioCodecView(AudioCodecView codec)
        {
            _database.UpdateAudioCodec(codec);
        }

        public void UpdateAudioMobileCodecView(AudioMobileCodecView codec)
        {
            _database.UpdateAudioMobileCodec(codec);
        }

        public void UpdateVideoCodecView(VideoCodecView codec)
        {
            _database.UpdateVideoCodec(codec);
        }

        public void UpdateVideoMobileCodecView(VideoMobileCodecView codec)
        {
            _database.UpdateVideoMobileCodec(codec);
        }

        public void RemoveDialRule(DialRule rule)
        {
            _database.RemoveDialRule(rule);
        }

        public void RemoveHelpLink(HelpLink h)
        {
            _database.RemoveHelpLink(h);
        }

        public void UpdateHelpLink(HelpLink h)
        {
            _database.UpdateHelpLink(h);
        }

        public void AddHelpLink(HelpLink h)
        {
            _database.AddHelpLink(h);
        }

        public void UpdateCallSummary(CallSummary summary)
        {
            _database.UpdateCallSummary(summary);
        }

        public void UpdateCallDetail(CallDetail detail)
        {
            _database.UpdateCallDetail(detail);
        }

        public void UpdateMessageSummary(MessageSummary summary)
        {
            _database.UpdateMessageSummary(summary);
        }

        public void RemoveMessageSummary(MessageSummary ms)
        {
            _database.RemoveMessageSummary(ms);
        }

        /// <summary>
        /// The cache is cleared after the write, so the next SIPAccounts get rereads the list
        /// including this change.
        /// </summary>
        public void UpdateSIPAccount(Profile p)
        {
            _database.UpdateSIPAccount(p);
            _sipaccounts = null; // refresh the list
        }

        public void RemoveSIPAccount(Profile p)
        {
            _database.RemoveSIPAccount(p);
            _sipaccounts = null; // refresh the list
        }

        /// <summary>
        /// Reread on every get, so XMPP profile updates and removals need no cache reset.
        /// </summary>
        public ObservableCollection<XmppProfile>? XmppProfiles
        {
            get
            {
                if (_database != null)
                {
                    _xmppProfiles = _database.GetXmppProfiles();
                }
                return _xmppProfiles;
            }
            set { }
        }

        public void UpdateXmppProfile(XmppProfile p)
        {
            _database.UpdateXmppProfile(p);
        }

        public void RemoveXmppProfile(XmppProfile p)
        {
            _database.RemoveXmppProfile(p);
        }

        /// <summary>
        /// Removes every stored call summary; the next CallSummaries get reflects this because that
        /// getter always rereads.
        /// </summary>
        public void RemoveCallSummaries()
        {
            _database.RemoveCallSummaries();
        }

        public void RemoveCallSummary(CallSummary cs)
        {
            _database.RemoveCallSummary(cs);
        }
    }
}
