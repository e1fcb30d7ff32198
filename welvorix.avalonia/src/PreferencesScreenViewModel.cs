/*
 * Loads the first stored Preferences entry into bindable properties, device lists and shortcut
 * keys, and writes edits back into that same object. Load runs in the constructor and again on
 * each OnNavigatedTo, so every visit re-reads from the settings service. Most commands change
 * Settings and then call SavePreferences, which copies the chosen devices into the stored
 * selections, persists the object and publishes SavePreferences and SaveSettingsEvent. When
 * AudioDetectEvent arrives, the device lists are refilled. Navigation goes to the
 * "SettingsDetailView" region on Windows, macOS and Linux, and to "MasterDetailView" on other
 * platforms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    /// <summary>
    /// View model of the preferences page and of the pages it opens (Devices, AlertsAndSounds,
    /// ShortcutKeys), as App registers them. Settings is the first stored preferences entry; every
    /// page edits it and saves it through the settings service.
    /// </summary>
    public class PreferencesScreenViewModel : ViewModelBase
    {
        private readonly ISettingsService _settingsService;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private readonly IAudioService _audioService;
        private readonly IFilePickerService _filePickerService;
        /// <summary>
        /// Taken from the settings service once, at construction; it is used only for the account
        /// name in the custom ringtone path.
        /// </summary>
        private readonly IAppConfiguration _appConfig;

        /// <summary>
        /// True on Windows, macOS and Linux; on any other platform the mobile view names and the
        /// "MasterDetailView" region are used.
        /// </summary>
        private static bool IsDesktop => OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();

        /// <summary>
        /// Stays null when the service holds no preferences; every handler below then returns
        /// without doing anything.
        /// </summary>
        private Preferences _settings;
        public Preferences Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value);
        }

        public bool ShowEnableLog { get; } = true;

        /// <summary>
        /// Writes straight into Settings but does not save. The flag is stored by the next
        /// SavePreferences, because that call persists this same Settings object.
        /// </summary>
        public bool SipLog
        {
            get => Settings?.siplog ?? false;
            set
            {
                // With no preferences the setter is ignored and the getter reports false.
                if (Settings == null) return;
                Settings.siplog = value;
                RaisePropertyChanged();
                _ea.GetEvent<SipLogSettingChanged>().Publish();
            }
        }

        /// <summary>
        /// Kept in its own field, not in Settings. Setting it alone stores nothing; only the
        /// LaunchStart commands copy it into Settings.StartupEnabled.
        /// </summary>
        private bool _launchStart;
        public bool LaunchStart
        {
            get => _launchStart;
            set => SetProperty(ref _launchStart, value);
        }

        /// <summary>
        /// Like SipLog, this changes Settings without saving; EnableFullScreenCommand does the
        /// save.
        /// </summary>
        public bool FullScreenEnabled
        {
            get => Settings?.ShowFullScreenNotif ?? false;
            set
            {
                if (Settings == null) return;
                Settings.ShowFullScreenNotif = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<LanguageString> Languages { get; } = new ObservableCollection<LanguageString>();

        private LanguageString _selectedLanguage;
        public LanguageString SelectedLanguage
        {
            get => _selectedLanguage;
            set => SetProperty(ref _selectedLanguage, value);
        }

        public ObservableCollection<VideoQuality> VideoQualitySettings { get; } = new ObservableCollection<VideoQuality>();

        /// <summary>
        /// Setting the selection stores nothing; VideoQualityCommand copies its Tag into
        /// Settings.videoQuality.
        /// </summary>
        private VideoQuality _videoQualitySelectedItem;
        public VideoQuality VideoQualitySelectedItem
        {
            get => _videoQualitySelectedItem;
            set => SetProperty(ref _videoQualitySelectedItem, value);
        }

        /// <summary>
        /// Three of these lists are filled from GetPlayoutDevices and two from GetRecordDevices.
        /// Each is a separate collection, so each picker has its own items and its own selection.
        /// </summary>
        public ObservableCollection<MediaDeviceInfo> HeadsetPlayoutDevices { get; } = new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> HeadsetRecordDevices { get; } = new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> PlayoutDevices { get; } = new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> RecordDevices { get; } = new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> RingPlayoutDevices { get; } = new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> Cameras { get; } = new ObservableCollection<MediaDeviceInfo>();

        /// <summary>
        /// The selected devices are items of the lists above. SavePreferences copies them into the
        /// stored selections through Store.
        /// </summary>
        private MediaDeviceInfo _selectedHeadsetPlayoutDevice;
        public MediaDeviceInfo SelectedHeadsetPlayoutDevice
        {
            get => _selectedHeadsetPlayoutDevice;
            set => SetProperty(ref _selectedHeadsetPlayoutDevice, value);
        }

        private MediaDeviceInfo _selectedHeadsetRecordDevice;
        public MediaDeviceInfo SelectedHeadsetRecordDevice
        {
            get => _selectedHeadsetRecordDevice;
            set => SetProperty(ref _selectedHeadsetRecordDevice, value);
        }

        private MediaDeviceInfo _selectedPlayoutDevice;
        public MediaDeviceInfo SelectedPlayoutDevice
        {
            get => _selectedPlayoutDevice;
            set => SetProperty(ref _selectedPlayoutDevice, value);
        }

        private MediaDeviceInfo _selectedRecordDevice;
        public MediaDeviceInfo SelectedRecordDevice
        {
            get => _selectedRecordDevice;
            set => SetProperty(ref _selectedRecordDevice, value);
        }

        private MediaDeviceInfo _selectedRingPlayoutDevice;
        public MediaDeviceInfo SelectedRingPlayoutDevice
        {
            get => _selectedRingPlayoutDevice;
            set => SetProperty(ref _selectedRingPlayoutDevice, value);
        }

        private MediaDeviceInfo _selectedCamera;
        public MediaDeviceInfo SelectedCamera
        {
            get => _selectedCamera;
            set => SetProperty(ref _selectedCamera, value);
        }

        /// <summary>
        /// Holds the picked file path while a custom ringtone is in use, and is empty otherwise.
        /// </summary>
        private string _ringtone = "";
        public string Ringtone
        {
            get => _ringtone;
            set => SetProperty(ref _ringtone, value);
        }

        /// <summary>
        /// False while the ringtone plays. ResetRingtone and NavigateBack read it to decide whether
        /// playback must be stopped first.
        /// </summary>
        private bool _canPlay = true;
        public bool CanPlay
        {
            get => _canPlay;
            set => SetProperty(ref _canPlay, value);
        }

        /// <summary>
        /// Follows Settings.usecustomringtone: it is set in Load, BrowseRingtone and ResetRingtone.
        /// </summary>
        private bool _canResetRingtone;
        public bool CanResetRingtone
        {
            get => _canResetRingtone;
            set => SetProperty(ref _canResetRingtone, value);
        }

        /// <summary>
        /// Load fills this with the entries of Settings.ShortcutKeys, which are references, so an
        /// edit to an entry also changes Settings.
        /// </summary>
        public ObservableCollection<ShortcutKey> ShortcutKeys { get; } = new ObservableCollection<ShortcutKey>();

        public DelegateCommand SaveProfileCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand NavigateBackToMasterCommand { get; }
        public DelegateCommand NavigateToDevicesCommand { get; }
        public DelegateCommand NavigateToAlertsCommand { get; }
        public DelegateCommand NavigateToKeysCommand { get; }
        /// <summary>
        /// All three launch commands run the same handler, which reads LaunchStart. The binding
        /// must therefore update LaunchStart before the command fires.
        /// </summary>
        public DelegateCommand LaunchStartCommand { get; }
        public DelegateCommand LaunchStartCheckedCommand { get; }
        public DelegateCommand LaunchStartUncheckedCommand { get; }
        public DelegateCommand<string> LanguageChangedCommand { get; }
        public DelegateCommand<VideoQuality> VideoQualityCommand { get; }
        public DelegateCommand<object> EnableFullScreenCommand { get; }
        public DelegateCommand<string> TelecomModeCommand { get; }
        public DelegateCommand PlayoutDeviceChangedCommand { get; }
        public DelegateCommand RecordDeviceChangedCommand { get; }
        public DelegateCommand RingPlayoutDeviceChangedCommand { get; }
        public DelegateCommand CameraChangedCommand { get; }
        public DelegateCommand BrowseRingtoneCommand { get; }
        public DelegateCommand PlayRingtoneCommand { get; }
        public DelegateCommand StopRingtoneCommand { get; }
        public DelegateCommand ResetRingtoneCommand { get; }
        public DelegateCommand<ShortcutKey> EditShortcutKeyCommand { get; }
        public DelegateCommand SaveShortcutKeysCommand { get; }

        public PreferencesScreenViewModel(ISettingsService settingsService, IRegionManager regionManager, IEventAggregator ea,
            IStringResource stringResource, IAudioService audioService, IFilePickerService filePickerService)
        {
            _settingsService = settingsService;
            _regionManager = regionManager;
            _ea = ea;
            _audioService = audioService;
            _filePickerService = filePickerService;
            _appConfig = settingsService.AppConfig();

            // The string resource is used only here. If it returns null, the title falls back to
            // "Preferences".
            Title = stringResource.GetString("Preferences") ?? "Preferences";

            SaveProfileCommand = new DelegateCommand(SavePreferences);
            SaveCommand = new DelegateCommand(SaveAndGoBack);
            BackCommand = new DelegateCommand(NavigateBack);
            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
            NavigateToDevicesCommand = new DelegateCommand(() => NavigateTo("Devices", "Devices"));
            // Only the alerts page has a different desktop view name; the devices and keys pages
            // use the same name on both kinds of platform.
            NavigateToAlertsCommand = new DelegateCommand(() => NavigateTo("AlertsAndSoundsTablet", "AlertsAndSounds"));
            NavigateToKeysCommand = new DelegateCommand(() => NavigateTo("ShortcutKeys", "ShortcutKeys"));
            LaunchStartCommand = new DelegateCommand(LaunchStartChanged);
            LaunchStartCheckedCommand = new DelegateCommand(LaunchStartChanged);
            LaunchStartUncheckedCommand = new DelegateCommand(LaunchStartChanged);
            LanguageChangedCommand = new DelegateCommand<string>(ChangeLanguage);
            VideoQualityCommand = new DelegateCommand<VideoQuality>(VideoQualityChanged);
            // The parameter is ignored. The FullScreenEnabled setter has already put the flag into
            // Settings, so only the save remains.
            EnableFullScreenCommand = new DelegateCommand<object>(_ => SavePreferences());
            TelecomModeCommand = new DelegateCommand<string>(TelecomModeChanged);
            // Playout and record changes both call SetAudioDevice. DeviceChanged saves before it
            // applies the device.
            PlayoutDeviceChangedCommand = new DelegateCommand(() => DeviceChanged(() => _audioService.SetAudioDevice()));
            RecordDeviceChangedCommand = new DelegateCommand(() => DeviceChanged(() => _audioService.SetAudioDevice()));
            RingPlayoutDeviceChangedCommand = new DelegateCommand(() => DeviceChanged(() => _audioService.SetRingtoneDevice()));
            CameraChangedCommand = new DelegateCommand(() => DeviceChanged(() => _audioService.SetVideoDevice()));
            BrowseRingtoneCommand = new DelegateCommand(async () => await BrowseRingtone());
            PlayRingtoneCommand = new DelegateCommand(PlayRingtone);
            StopRingtoneCommand = new DelegateCommand(StopRingtone);
            ResetRingtoneCommand = new DelegateCommand(ResetRingtone);
            EditShortcutKeyCommand = new DelegateCommand<ShortcutKey>(EditShortcutKey);
            SaveShortcutKeysCommand = new DelegateCommand(SaveShortcutKeys);

            // Each name serves as both key and display text. English comes first, which makes it
            // the fallback in Load.
            foreach (var language in new[] { "English", "Spanish", "Russian", "French", "Japanese", "Arabic", "BrazilianPortuguese", "Korean",
                         "German", "Turkish", "Italian", "ChineseSimplified", "ChineseTraditional", "Polish", "Malay" })
            {
                Languages.Add(new LanguageString(language, language));
            }

            // Devices come and go while the app runs; the lists follow them.
            _ea.GetEvent<AudioDetectEvent>().Subscribe(_ => InitialiseMediaDevices(), ThreadOption.UIThread);

            // Runs before any navigation, so the lists and selections are filled as soon as the
            // view model exists.
            Load();
        }

        /// <summary>
        /// Reads the stored preferences into the page; runs on every visit, so a page shows what
        /// another page saved.
        /// </summary>
        private void Load()
        {
            // Only the first stored entry is used; if none exists the page keeps its empty
            // defaults.
            Settings = _settingsService.UserPreferences.FirstOrDefault();
            if (Settings == null)
                return;

            // These two properties are computed from Settings rather than stored in fields, so
            // they must be raised by hand after Settings is replaced.
            RaisePropertyChanged(nameof(SipLog));
            RaisePropertyChanged(nameof(FullScreenEnabled));
            LaunchStart = Settings.StartupEnabled;
            // A stored language that is not in the list, or a null one, selects English. First()
            // cannot throw, because the constructor always adds fifteen entries.
            SelectedLanguage = Languages.FirstOrDefault(l => l.Name == Settings.language) ?? Languages.First();

            // If usecustomringtone is false, the page shows an empty ringtone even when a path is
            // still stored.
            Ringtone = Settings.usecustomringtone ? Settings.ringtone : "";
            CanResetRingtone = Settings.usecustomringtone;

            // Clearing first stops repeated visits from adding the same keys again.
            ShortcutKeys.Clear();
            foreach (var key in Settings.ShortcutKeys)
                ShortcutKeys.Add(key);

            // Devices must come before the video list, because RebuildVideoQualityList reads
            // SelectedCamera.
            InitialiseMediaDevices();
            RebuildVideoQualityList();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            Load();
        }

        private void InitialiseMediaDevices()
        {
            // With no preferences the lists keep whatever they held before.
            if (Settings == null)
                return;

            // If a device getter or selection throws, the remaining lists and selections are left
            // unchanged and only the stack trace is written to the console.
            try
            {
                Fill(HeadsetPlayoutDevices, _settingsService.GetPlayoutDevices);
                Fill(HeadsetRecordDevices, _settingsService.GetRecordDevices);
                Fill(PlayoutDevices, _settingsService.GetPlayoutDevices);
                Fill(RecordDevices, _settingsService.GetRecordDevices);
                Fill(RingPlayoutDevices, _settingsService.GetPlayoutDevices);
                Fill(Cameras, _settingsService.GetCameraDevices);

                // A stored device no longer listed falls back to the first one.
                SelectedHeadsetPlayoutDevice = Pick(HeadsetPlayoutDevices, Settings.HeadsetPlayoutSelection);
                SelectedHeadsetRecordDevice = Pick(HeadsetRecordDevices, Settings.HeadsetRecordSelection);
                SelectedPlayoutDevice = Pick(PlayoutDevices, Settings.SpeakerPlayoutSelection);
                SelectedRecordDevice = Pick(RecordDevices, Settings.SpeakerRecordSelection);
                SelectedRingPlayoutDevice = Pick(RingPlayoutDevices, Settings.OnRingPlayoutSelection);
                SelectedCamera = Pick(Cameras, Settings.CameraDeviceSelection);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Clears first so that the service getter adds into an empty collection; otherwise each
        /// refresh would append duplicates.
        /// </summary>
        private static void Fill(ObservableCollection<MediaDeviceInfo> list, Action<ObservableCollection<MediaDeviceInfo>> get)
        {
            list.Clear();
            get(list);
        }

        /// <summary>
        /// Matches on UniqueId only. Example: a stored camera with UniqueId "" never matches, so
        /// the first camera is chosen. With an empty list the result is null.
        /// </summary>
        private static MediaDeviceInfo Pick(ObservableCollection<MediaDeviceInfo> list, MediaDeviceInfo stored)
            => list.FirstOrDefault(d => stored != null && stored.UniqueId != "" && d.UniqueId == stored.UniqueId) ?? list.FirstOrDefault();

        /// <summary>
        /// Copies three fields into the existing stored object instead of replacing it. If either
        /// side is null, the stored selection stays as it was.
        /// </summary>
        private static void Store(MediaDeviceInfo target, MediaDeviceInfo selected)
        {
            if (target == null || selected == null)
                return;
            target.MediaIndex = selected.MediaIndex;
            target.UniqueId = selected.UniqueId;
            target.DeviceName = selected.DeviceName;
        }

        /// <summary>
        /// Called only from Load. The resolutions come from the camera at
        /// SelectedCamera.MediaIndex.
        /// </summary>
        private void RebuildVideoQualityList()
        {
            VideoQualitySettings.Clear();
            var caps = SelectedCamera != null
                ? _settingsService.GetCameraSupportedResolutions(SelectedCamera.MediaIndex)
                : new List<VideoResolution>();
            // With no camera, or with a null or empty capability list, four fixed qualities are
            // offered instead.
            if (caps != null && caps.Count > 0)
            {
                foreach (var reso in caps)
                    VideoQualitySettings.Add(new VideoQuality(reso.DisplayName, reso.Tag));
            }
            else
            {
                VideoQualitySettings.Add(new VideoQuality("VGA", "VGA"));
                VideoQualitySettings.Add(new VideoQuality("480P", "480P"));
                VideoQualitySettings.Add(new VideoQuality("HD720", "HD720"));
                VideoQualitySettings.Add(new VideoQuality("HD1080", "HD1080"));
            }
            // Settings is known to be non-null here, since Load returns earlier otherwise. A
            // stored tag that is not in the list selects the first entry.
            VideoQualitySelectedItem = VideoQualitySettings.FirstOrDefault(vq => vq.Tag == Settings.videoQuality)
                                       ?? VideoQualitySettings.FirstOrDefault();
        }

        /// <summary>
        /// Copies the device choices into the preferences and stores them.
        /// </summary>
        private void SavePreferences()
        {
            if (Settings == null)
                return;

            // Published before the device choices are copied and stored, while SaveSettingsEvent
            // below is published after the update.
            _ea.GetEvent<SavePreferences>().Publish();

            Store(Settings.HeadsetPlayoutSelection, SelectedHeadsetPlayoutDevice);
            Store(Settings.HeadsetRecordSelection, SelectedHeadsetRecordDevice);
            Store(Settings.SpeakerPlayoutSelection, SelectedPlayoutDevice);
            Store(Settings.SpeakerRecordSelection, SelectedRecordDevice);
            Store(Settings.OnRingPlayoutSelection, SelectedRingPlayoutDevice);
            Store(Settings.CameraDeviceSelection, SelectedCamera);

            // The whole Settings object is passed, so earlier direct edits such as SipLog and
            // FullScreenEnabled are persisted here too.
            _settingsService.UpdatePreferences(Settings);
            _ea.GetEvent<SaveSettingsEvent>().Publish();
        }

        private void SaveAndGoBack()
        {
            SavePreferences();
            NavigateBack();
        }

        /// <summary>
        /// Stores the new choice, then hands the device to the media layer.
        /// </summary>
        private void DeviceChanged(Action apply)
        {
            // The save comes first, so the new choice is already in Settings when apply runs. A
            // failure in apply is only written to the console.
            SavePreferences();
            try
            {
                apply();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void LaunchStartChanged()
        {
            if (Settings == null)
                return;
            // Copies the field into Settings; nothing else connects LaunchStart to the stored
            // preferences.
            Settings.StartupEnabled = LaunchStart;
            SavePreferences();
        }

        /// <summary>
        /// The language is read at start-up (App.OnInitialized), so the change shows after a
        /// restart.
        /// </summary>
        private void ChangeLanguage(string language)
        {
            // An empty language, or one equal to the stored language, neither saves nor publishes.
            if (Settings == null || string.IsNullOrEmpty(language) || Settings.language == language)
                return;
            Settings.language = language;
            SavePreferences();
            // The event carries the language name, for example "German".
            _ea.GetEvent<LanguageChangedEvent>().Publish(language);
        }

        private void VideoQualityChanged(VideoQuality vq)
        {
            if (Settings == null || vq == null)
                return;
            // Stores the tag, not the display name. Only the tag is matched again in
            // RebuildVideoQualityList.
            Settings.videoQuality = vq.Tag;
            SavePreferences();
        }

        private void TelecomModeChanged(string mode)
        {
            if (Settings == null)
                return;
            // The mode is stored as received, null included.
            Settings.TelecomMode = mode;
            SavePreferences();
        }

        /// <summary>
        /// The chosen file is copied where the media layer looks for the custom ringtone
        /// (account name + CustomRingtone.wav in the app folder).
        /// </summary>
        private async Task BrowseRingtone()
        {
            if (Settings == null)
                return;
            // The picker is limited to .wav files. A cancelled pick or a missing file returns
            // before any settings change.
            string picked = await _filePickerService.PickFileAsync("Ringtone", new List<string> { ".wav" });
            if (string.IsNullOrEmpty(picked) || !File.Exists(picked))
                return;

            // Overwrite is true, so a new pick replaces the previous copy. Settings.ringtone keeps
            // the original path, and that is what the page shows.
            File.Copy(picked, CustomRingtonePath(), true);
            Settings.usecustomringtone = true;
            Settings.ringtone = picked;
            Ringtone = picked;
            CanResetRingtone = true;
            SavePreferences();
        }

        /// <summary>
        /// Example: for account name "acct", the file is "acctCustomRingtone.wav" in the folder
        /// returned by GetFolderPath(false).
        /// </summary>
        private string CustomRingtonePath()
            => Path.Combine(EnvironmentUtils.GetFolderPath(false), _appConfig.AccountName() + "CustomRingtone.wav");

        private void ResetRingtone()
        {
            if (Settings == null)
                return;
            // A ringtone that is still playing is stopped before its copy is deleted.
            if (!CanPlay)
                StopRingtone();
            Settings.usecustomringtone = false;
            Settings.ringtone = "";
            // File.Delete raises no error when the copy does not exist.
            File.Delete(CustomRingtonePath());
            Ringtone = "";
            CanResetRingtone = false;
            SavePreferences();
        }

        private void PlayRingtone()
        {
            // Set before the call, so the page stays in the playing state even if PlayRingtone
            // throws.
            CanPlay = false;
            try
            {
                _audioService.PlayRingtone();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void StopRingtone()
        {
            // Set before the call, so the Play button becomes available again even if stopping
            // fails.
            CanPlay = true;
            try
            {
                _audioService.StopRingtone();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void EditShortcutKey(ShortcutKey key)
        {
            if (key == null)
                return;
            NavigationParameters p = new NavigationParameters();
            p.Add("key", key);
            p.Add("viewtype", "EditShortcutKey");
            // The edit page receives the entry object itself under "key", so its changes land in
            // the same entry that ShortcutKeys and Settings hold.
            _regionManager.RequestNavigate(IsDesktop ? "SettingsDetailView" : "MasterDetailView", "EditShortcutKey", p);
        }

        private void SaveShortcutKeys()
        {
            foreach (var key in ShortcutKeys)
            {
                // Each key builds its combination before it is stored. SavePreferences then
                // persists Settings, and UpdateShortcutEvent is published after it.
                key.CreateCombination();
                _settingsService.UpdateShortcutKey(key);
            }
            SavePreferences();
            _ea.GetEvent<UpdateShortcutEvent>().Publish();
            NavigateBack();
        }

        private void NavigateTo(string desktopView, string mobileView)
        {
            NavigationParameters p = new NavigationParameters();
            // The same "viewtype" value is used as the navigation parameter and as the target view
            // name.
            if (IsDesktop)
            {
                p.Add("viewtype", desktopView);
                _regionManager.RequestNavigate("SettingsDetailView", desktopView, p);
            }
            else
            {
                p.Add("viewtype", mobileView);
                _regionManager.RequestNavigate("MasterDetailView", mobileView, p);
            }
        }

        /// <summary>
        /// The sub-pages (devices, alerts, keys) return to the preferences page.
        /// </summary>
        private void NavigateBack()
        {
            // Playback is stopped before leaving, so the ringtone does not keep sounding on
            // another page.
            if (!CanPlay)
                StopRingtone();
            NavigateTo("PreferencesScreenTablet", "PreferencesScreen");
        }

        private void NavigateBackToMaster()
        {
            NavigationParameters p = new NavigationParameters();
            // This always uses the "MasterDetailView" region, on desktop as well; only the view
            // name depends on the platform.
            string view = IsDesktop ? "SettingsScreenTablet" : "SettingsScreen";
            p.Add("viewtype", view);
            _regionManager.RequestNavigate("MasterDetailView", view, p);
        }
    }
}
