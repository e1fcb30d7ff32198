/*
 * Backs the preferences dialog, where the user picks headset, speaker, ringing and camera devices,
 * tests the microphone, speaker and camera, manages a custom ringtone, the log file and the
 * startup shortcut. The constructor loads the first stored preferences and config entry, fills the
 * device lists and subscribes to audio events from the event aggregator. Stored selections are
 * matched against freshly listed devices to set the combo positions. Saving copies those positions
 * back into the preferences, persists them, publishes save events and asks the dialog host to
 * close. Test toggles hand work to the audio service, and its peak and output events drive the
 * level meters.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System.Linq;
using Microsoft.Extensions.Logging;
using System.IO;
using NAudio.CoreAudioApi;
using FileMode = System.IO.FileMode;
using System.Diagnostics;
using WelvoRix.Windows.Views;
using File = System.IO.File;

namespace WelvoRix.Windows.ViewModels
{
    public partial class PreferencesScreenViewModel : BindableBase, IDialogAware
    {
        #region Fields
        /// <summary>
        /// Player for the looping ringtone preview; null means no preview is playing, which lets
        /// PlayRingtone start one and StopRingtone end it.
        /// </summary>
        private System.Media.SoundPlayer _sp = null;
        private IDialogService _dialogService;
        private ISettingsService _settingsService;
        private IAudioService _audioService;
        private IRegistrationControl _regControl;
        private ISipControl _sipcontrol;
        private IEventAggregator _ea;
        private ILogger<PreferencesScreenViewModel> _log;
        private IAudioDetector _audioDetector;
        private IStringResource _stringResource;
        /// <summary>
        /// Backing field for Peak, the scaled microphone level shown while the mic test runs.
        /// </summary>
        private float peak;
        #endregion

        #region Properties

        /// <summary>
        /// First entry from the settings service; the constructor, InitialiseMediaDevices and
        /// SavePreferences all read and write selections on this object.
        /// </summary>
        public Preferences UserPreferences { get; set; }


        /// <summary>
        /// Each SelectedItem integer is a position in its matching device collection, so it must
        /// stay in range for that list when SavePreferences or a device-change handler indexes with
        /// it.
        /// </summary>
        private int _testingCameraSelectedItem;
        public int TestingCameraSelectedItem
        {
            get { return _testingCameraSelectedItem; }
            set { SetProperty(ref _testingCameraSelectedItem, value); }
        }

        private int _testingRecordSelectedItem;
        public int TestingRecordSelectedItem
        {
            get { return _testingRecordSelectedItem; }
            set { SetProperty(ref _testingRecordSelectedItem, value); }
        }

        private int _testingPlayoutSelectedItem;
        public int TestingPlayoutSelectedItem
        {
            get { return _testingPlayoutSelectedItem; }
            set { SetProperty(ref _testingPlayoutSelectedItem, value); }
        }

        private int _headsetPlayoutSelectedItem;
        public int HeadsetPlayoutSelectedItem
        {
            get { return _headsetPlayoutSelectedItem; }
            set { SetProperty(ref _headsetPlayoutSelectedItem, value); }
        }

        private int _headsetRecordSelectedItem;
        public int HeadsetRecordSelectedItem
        {
            get { return _headsetRecordSelectedItem; }
            set { SetProperty(ref _headsetRecordSelectedItem, value); }
        }

        private int _speakerPlayoutSelectedItem;
        public int SpeakerPlayoutSelectedItem
        {
            get { return _speakerPlayoutSelectedItem; }
            set { SetProperty(ref _speakerPlayoutSelectedItem, value); }
        }

        private int _speakerRecordSelectedItem;
        public int SpeakerRecordSelectedItem
        {
            get { return _speakerRecordSelectedItem; }
            set { SetProperty(ref _speakerRecordSelectedItem, value); }
        }

        private int _onRingPlayoutSelectedItem;
        public int OnRingPlayoutSelectedItem
        {
            get { return _onRingPlayoutSelectedItem; }
            set { SetProperty(ref _onRingPlayoutSelectedItem, value); }
        }

        private int _cameraDeviceSelectedItem;
        public int CameraDeviceSelectedItem
        {
            get { return _cameraDeviceSelectedItem; }
            set { SetProperty(ref _cameraDeviceSelectedItem, value); }
        }

        public DelegateCommand<ShortcutKey> EditShortcutKeyCommand { get; }
        public DelegateCommand VolumeCommand { get; }

        public DelegateCommand SavePreferencesCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand TestMicrophoneCommand { get; }
        public DelegateCommand PlayCommand { get; }
        public DelegateCommand RecordVideoCommand { get; }
        public DelegateCommand BrowseRingtoneCommand { get; }
        public DelegateCommand PlayRingtoneCommand { get; }
        public DelegateCommand StopRingtoneCommand { get; set; }
        public DelegateCommand ResetRingtoneCommand { get; set; }
        public DelegateCommand StopMicrophoneCommand { get; set; }
        public DelegateCommand StopSpeakerTestCommand { get; set; }
        public DelegateCommand TestingPlayoutDeviceChangedCommand { get; set; }
        public DelegateCommand TestingRecordDeviceChangedCommand { get; set; }
        public DelegateCommand TestingCameraChangedCommand { get; set; }
        public DelegateCommand PlayoutDeviceChangedCommand { get; set; }
        public DelegateCommand RecordDeviceChangedCommand { get; set; }
        public DelegateCommand CameraChangedCommand { get; set; }

        public DelegateCommand RunOnStartUpCommand { get; set; }
        public DelegateCommand UndoRunOnStartUpCommand { get; set; }

        public DelegateCommand SendtoSupportCommand { get; set; }

        public DelegateCommand ViewLogCommand { get; set; }

        

        public DelegateCommand LanguageChangedCommand { get; set; }

        public DelegateCommand DeleteLogCommand { get; set; }

        public DelegateCommand ExportLogCommand { get; set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        /// <summary>
        /// Speaker output level derived from GetSoundOutputValue events, not the user's volume
        /// setting.
        /// </summary>
        private float _volume;
        public float Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        /// <summary>
        /// User volume setting bound to the slider; it starts from the audio detector's value and
        /// is written back by VolumeChanged.
        /// </summary>
        private int _sliderVolume;
        public int SliderVolume
        {
            get { return _sliderVolume; }
            set { SetProperty(ref _sliderVolume, value); }
        }

        private  MMDevice outputDevice;
        public MMDevice OutputDevice
        {
            get { return outputDevice; }
            set { SetProperty(ref outputDevice, value); }
        }

        /// <summary>
        /// Path shown for the chosen ringtone; an empty string means no custom ringtone, and
        /// PlayRingtone does nothing in that case.
        /// </summary>
        private string _ringtoneLocation = "";
        public string RingtoneLocation
        {
            get { return _ringtoneLocation; }
            set { SetProperty(ref _ringtoneLocation, value); }
        }

        private bool _globalShortcutKeysEnabled;
        public bool GlobalShortcutKeysEnabled
        {
            get { return _globalShortcutKeysEnabled; }
            set { SetProperty(ref _globalShortcutKeysEnabled, value); }
        }

        /// <summary>
        /// Each list is cleared and refilled by InitialiseMediaDevices; headset and speaker lists
        /// are filled by the same enumeration calls but hold separate selections.
        /// </summary>
        public ObservableCollection<MediaDeviceInfo> HeadsetPlayoutDevices { get; set; } =
            new ObservableCollection<MediaDeviceInfo>();

        public ObservableCollection<MediaDeviceInfo> HeadsetRecordDevices { get; set; } =
            new ObservableCollection<MediaDeviceInfo>();

        public ObservableCollection<MediaDeviceInfo> SpeakerPlayoutDevices { get; set; } =
            new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> SpeakerRecordDevices { get; set; } =
            new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> OnRingPlayoutDevices { get; set; } =
            new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<MediaDeviceInfo> CameraDevices { get; set; } =
            new ObservableCollection<MediaDeviceInfo>();
        public ObservableCollection<ShortcutKey> ShortcutKeys { get; set; } =
        new ObservableCollection<ShortcutKey>();
        #endregion

        #region DialogAware Members

        /// <summary>
        /// Raised through RaiseRequestClose so the Prism dialog service closes the window with the
        /// given result.
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        #endregion

        //To get the application log location.
        string folderpath =


            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelvoRix\\siplog.txt");

        #region Constructors

        /// <summary>
        /// Dependencies arrive through the container; the subscriptions and defaults below must run
        /// before the view binds to this object.
        /// </summary>
        public PreferencesScreenViewModel(ISettingsService settingsService,
            ISipControl sipcontrol,
            IStringResource stringResource,
            IAudioService audioService,
            IAudioDetector audioDetector,
            IEventAggregator ea,
            IDialogService dialogService,
            ILogger<PreferencesScreenViewModel> log)
        {
            _settingsService = settingsService;
            _audioService = audioService;
            _sipcontrol = sipcontrol;
            _audioDetector = audioDetector;
            _dialogService = dialogService;
            _stringResource = stringResource;

            _ea = ea;
            _log = log;
            // ThreadOption.UIThread marshals each handler onto the UI thread, so handlers can set
            // bound properties even when the audio service raises events from a background thread.
            _ea.GetEvent<AudioDetectEvent>().Subscribe(AudioDetectedEvent, ThreadOption.UIThread);
            _ea.GetEvent<GetPeakValue>().Subscribe(HandlePeakValueEvent, ThreadOption.UIThread);
            _ea.GetEvent<GetSoundOutputValue>().Subscribe(HandleSoundOutputEvent, ThreadOption.UIThread);


            VolumeCommand = new DelegateCommand(VolumeChanged);
            SavePreferencesCommand = new DelegateCommand(SavePreferences);
            CancelCommand = new DelegateCommand(CancelDialog);
            TestMicrophoneCommand = new DelegateCommand(TestMic);
            PlayCommand = new DelegateCommand(Play);
            RecordVideoCommand = new DelegateCommand(RecordVideo);
            PlayRingtoneCommand = new DelegateCommand(PlayRingtone);
            BrowseRingtoneCommand = new DelegateCommand(BrowseRingtone);
            StopRingtoneCommand = new DelegateCommand(StopRingtone);
            ResetRingtoneCommand = new DelegateCommand(ResetRingtone);

            RunOnStartUpCommand = new DelegateCommand(RunOnStartUp);
            UndoRunOnStartUpCommand = new DelegateCommand(UndoRunOnStartUp);

            ExportLogCommand = new DelegateCommand(ExportLog);
            DeleteLogCommand = new DelegateCommand(DeleteLog);
            EditShortcutKeyCommand = new DelegateCommand<ShortcutKey>(EditShortcutKey);
            TestingPlayoutDeviceChangedCommand = new DelegateCommand(TestingPlayoutDeviceChanged);
            TestingRecordDeviceChangedCommand = new DelegateCommand(TestingRecordDeviceChanged);
            
            //Get Volume
            SliderVolume = audioDetector.GetVolume();

            // Both test meters start idle; they only switch on when the first peak or output event
            // arrives.
            AudioPlaying = false;
            AudioActive = false;

            MicActive = false;
            PlayoutDeviceChangedCommand = new DelegateCommand(PlayoutDeviceChanged);
            RecordDeviceChangedCommand = new DelegateCommand(RecordDeviceChanged);
            CameraChangedCommand = new DelegateCommand(CameraChanged);
            SendtoSupportCommand = new DelegateCommand(SendToSupport);

            ViewLogCommand = new DelegateCommand(ShowLog);

            LanguageChangedCommand = new DelegateCommand(ChangeLanguage);


            //Get User Preference
            UserPreferences = _settingsService.UserPreferences.FirstOrDefault();
            // Expects at least one stored preferences entry; an empty language or video quality is
            // replaced with a default so bound selectors always have a value.
            if(UserPreferences.language == "")
            {
                UserPreferences.language = "English";
            }

            if (UserPreferences.videoQuality == "")
            {
               UserPreferences.videoQuality= "Medium";
            }

            // Fills every device list and sets the combo positions from the stored selections.
            InitialiseMediaDevices();

            Title = stringResource.GetString("Preferences");
            // Config supplies the support address that SendToSupport uses.
            Config = settingsService.Config.FirstOrDefault();

            // Runs after UserPreferences is loaded because it reads the custom ringtone flag.
            ShowRingtone();
        }

        /// <summary>
        /// Shown only when a custom ringtone is active; ShowRingtone turns it on and ResetRingtone
        /// turns it off.
        /// </summary>
        private bool _showResetButton;
        public bool ShowResetButton
        {
            get { return _showResetButton; }
            set { SetProperty(ref _showResetButton, value); }
        }

        private bool _audioPlaying;
        public bool AudioPlaying
        {
            get { return _audioPlaying; }
            set { SetProperty(ref _audioPlaying, value); }
        }

        private bool _recordingVideo;
        public bool RecordingVideo
        {
            get { return _recordingVideo; }
            set { SetProperty(ref _recordingVideo, value); }
        }


        private bool _audioActive;
        public bool AudioActive
        {
            get { return _audioActive; }
            set { SetProperty(ref _audioActive, value); }
        }
        /// <summary>
        /// Set true by HandlePeakValueEvent when a microphone level arrives and false when the
        /// testing record device changes.
        /// </summary>
        private bool _micActive;
        public bool MicActive
        {
            get { return _micActive; }
            set { SetProperty(ref _micActive, value); }
        }

        /// <summary>
        /// Toggle state for TestMic: true while the microphone test runs, so the next press stops
        /// it.
        /// </summary>
        private bool _micPlaying;
        public bool MicPlaying
        {
            get { return _micPlaying; }
            set { SetProperty(ref _micPlaying, value); }
        }

        /// <summary>
        /// First config entry from the settings service; SendToSupport reads its contact email.
        /// </summary>
        private Config _config;
        public Config Config
        {
            get { return _config; }
            set { SetProperty(ref _config, value); }
        }

        #endregion

        #region Methods
        public bool test = false;

        /// <summary>
        /// This method helps to export the application log.
        /// </summary>
        private void ExportLog()
        {
            // Same location as the folderpath field: the siplog.txt file in the WelvoRix folder
            // under the roaming application data folder.
            string path_local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelvoRix\\siplog.txt");

            try
            {

                if (File.Exists(path_local))
                {

                     // FileShare.ReadWrite lets the read succeed while another handle still has
                     // the log open for writing.
                     FileStream logFileStream = File.Open(path_local, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    
                    StreamReader logFileReader = new StreamReader(logFileStream);

                    string data = logFileReader.ReadToEnd();

                    // The contents are already held in memory, so the handles are closed before
                    // the save dialog opens.
                    logFileReader.Close();
                    logFileStream.Close();


                    //Dialog Box creation
                    var dlg = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "Text Files(*.txt)|*.txt|All(*.*)|*"
                    };

                    // ShowDialog returns true only when the user confirms a file name; cancelling
                    // skips the write. Any failure above is caught and discarded, so the command
                    // ends without feedback.
                    if (dlg.ShowDialog() == true)
                    {
                        //Write the file
                       File.WriteAllText(dlg.FileName,data);
                    }

                }
            }
             catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// This method helps to delete sipclient log.
        /// </summary>
        /// 
        private void DeleteLog()
        {
            // Same log path that ExportLog and SendToSupport use.
            string path_local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WelvoRix\\siplog.txt");

            try
            {

                if (File.Exists(path_local))
                {

                    // Truncates the file to zero length instead of deleting it, so the path stays
                    // in place for later writes and exports.
                    File.WriteAllText(path_local, string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// This method publishes an event to change language.
        /// </summary>
        private void ChangeLanguage()
        {
            // Carries no payload; subscribers decide how to apply the new language.
            _ea.GetEvent<LanguageChangedEvent>().Publish();
            
        }

        /// <summary>
        /// This method helps to show sipclient log in a window.
        /// </summary>
        private void ShowLog()
        {
            // Empty parameters; the log window is shown non-modally inside the window type
            // registered as "AboutWindow", and its close result is ignored.
            DialogParameters parameters = new DialogParameters
            {

            };

            //Create pop up for log window
            _dialogService.Show("LogScreen", parameters, r =>
            {
            }, "AboutWindow");
        }

        /// <summary>
        /// Builds a mail with the log attached, addressed to the configured contact, using
        /// localized subject and body strings; any failure is caught and discarded.
        /// </summary>
        private void SendToSupport()
        {
            
            try
            {

                MAPI mail = new MAPI();


                // folderpath is the log file in the WelvoRix application data folder.
                mail.AddAttachment(folderpath);

                // Config comes from the constructor, so it must hold a contact email for this
                // call.
                mail.AddRecipientTo(Config.contactemail);

                mail.SendMailPopup(_stringResource.GetString("SIPLog"),_stringResource.GetString("SeeAttachment"));
            }
            catch (Exception)
            {
            }

        }

        private void StartupTestNames()
        {
            var appName = AppDomain.CurrentDomain.FriendlyName;

            var executablePath = Process.GetCurrentProcess().MainModule.FileName;

            var processName = Process.GetCurrentProcess().ProcessName;

            var sameNameAsFileName = Path.GetFileName(executablePath);

            var sameNameAsFileNameWithoutExtenstion =
                Path.GetFileNameWithoutExtension(executablePath);

            var firstCommandLineArg = Environment.GetCommandLineArgs()[0];
        }

        /// <summary>
        /// This method helps to show ringtone location.
        /// </summary>
        private void ShowRingtone()
        {
            // Fixed copy location written by BrowseRingtone and removed by ResetRingtone.
            var rt = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CustomRingtone.wav";
            // With the custom flag off, RingtoneLocation keeps its empty default and the reset
            // button stays hidden.
            if (UserPreferences.usecustomringtone)
            {
                if (rt != null)
                {
                    RingtoneLocation = rt;
                    ShowResetButton = true;
                }

            }

            

        }

        /// <summary>
        /// This method helps to allow application to launch once system starts.
        /// </summary>
        private void RunOnStartUp()
        {
            // Full path of the running executable; its file name also names the shortcut, e.g.
            // "WelvoRix.exe" gives "WelvoRix.exe.lnk".
            string applicationLocation = Process.GetCurrentProcess().MainModule.FileName;

            var fn = Path.GetFileName(applicationLocation);

            IWshRuntimeLibrary.WshShellClass wsh = new IWshRuntimeLibrary.WshShellClass();
            IWshRuntimeLibrary.IWshShortcut shortcut =null;
            string strStartupPath = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            // The shortcut goes into the current user's Startup folder, which the shell launches
            // at sign-in.
            shortcut = 

                (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(
                strStartupPath + "\\" + fn + ".lnk");

            shortcut.TargetPath = applicationLocation;
            shortcut.WorkingDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
            shortcut.Description = "Launch My Application";
            // Save writes the .lnk file to disk; setting the properties alone does not create it.
            shortcut.Save();

            GetShortcutTargetFile(shortcut.FullName);
        }

        /// <summary>
        /// The target path a startup shortcut points at.
        /// </summary>
        private string GetShortcutTargetFile(string shortcutFilename)
        {
            // WSH CreateShortcut on an existing .lnk path loads that shortcut, so its TargetPath
            // can be read without saving.
            var shortcut = (IWshRuntimeLibrary.IWshShortcut)new IWshRuntimeLibrary.WshShellClass().CreateShortcut(shortcutFilename);
            return shortcut.TargetPath;
        }

        /// <summary>
        /// This method deletes the file in startup folder
        /// </summary>
        private void UndoRunOnStartUp()
        {

            // Only the executable's file name is compared, so a shortcut matches wherever the
            // executable lives.
            var fn = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

            var startupDir = new System.IO.DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Startup));

            //This code is to delete the relevant file in the startup folder.
            foreach (var file in startupDir.GetFiles("*.lnk"))
            {
                // Shortcut targets are matched case-insensitively by suffix, e.g. target
                // "C:\Apps\WelvoRix.exe" ends with "welvorix.exe" and its .lnk is deleted;
                // non-matching shortcuts in the folder are left alone.
                if (GetShortcutTargetFile(file.FullName).
                        EndsWith(fn,
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    File.Delete(file.FullName);
                }
            }


        }
        private void TestingCameraChanged()
        {
        }
        /// <summary>
        /// Clearing AudioActive hides the output meter until the next output event arrives for the
        /// new device.
        /// </summary>
        private void TestingPlayoutDeviceChanged()
        {
            try
            {
                AudioActive = false;
                if (HeadsetPlayoutDevices.Count != 0)
                {
                    // The testing selection is used as a position in the headset playout list; an
                    // empty list skips the call, and an out-of-range position throws and is
                    // caught.
                    _audioService.SetTestingPlayoutDevice(HeadsetPlayoutDevices[TestingPlayoutSelectedItem].UniqueId);

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clearing MicActive hides the mic meter until HandlePeakValueEvent reports a level from
        /// the new device.
        /// </summary>
        private void TestingRecordDeviceChanged()
        {
            try
            {
                MicActive = false;
                if (HeadsetRecordDevices.Count != 0)
                {
                    // Indexes the headset record list with the testing position, so
                    // TestingRecordSelectedItem must stay within that list.
                    _audioService.SetTestingRecordDevice(HeadsetRecordDevices[TestingRecordSelectedItem].UniqueId);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the camera test window non-modally inside the "VideoWindowHolder" window type,
        /// with no parameters and an ignored result.
        /// </summary>
        private void RecordVideo()
        {
            DialogParameters parameters = new DialogParameters
            {

            };

            //Create pop up for video test window
            _dialogService.Show("TestVideoWindow", parameters, r =>
            {
            }, "VideoWindowHolder");
        }

        /// <summary>
        /// SavePreferences stores the selections, persists them and raises the close request before
        /// the audio service is asked to apply the video device.
        /// </summary>
        private void CameraChanged()
        {
            SavePreferences();
            _audioService.SetVideoDevice();
        }

        /// <summary>
        /// Same sequence as CameraChanged, ending with the audio service reapplying the audio
        /// devices.
        /// </summary>
        private void PlayoutDeviceChanged()
        {
            SavePreferences();
            _audioService.SetAudioDevice();
        }

        /// <summary>
        /// Record changes follow the same path as playout changes and use the same SetAudioDevice
        /// call.
        /// </summary>
        private void RecordDeviceChanged()
        {
            SavePreferences();

            _audioService.SetAudioDevice();
        }

        /// <summary>
        /// Rebuilds every device list and recomputes each combo position; it runs at construction
        /// and on each AudioDetectEvent.
        /// </summary>
        public void InitialiseMediaDevices()
        {
            try
            {
                if (HeadsetPlayoutDevices != null)
                {
                    // Lists are cleared in place instead of replaced so the bound
                    // ObservableCollections keep their bindings.
                    HeadsetPlayoutDevices.Clear();
                }
                if (HeadsetRecordDevices != null)
                {
                    HeadsetRecordDevices.Clear();
                }
                if (SpeakerPlayoutDevices != null)
                {
                    SpeakerPlayoutDevices.Clear();
                }
                if (SpeakerRecordDevices != null)
                {
                    SpeakerRecordDevices.Clear();
                }
                if (OnRingPlayoutDevices != null)
                {
                    OnRingPlayoutDevices.Clear();
                }
                if (CameraDevices != null)
                {
                    CameraDevices.Clear();
                }

                // Reloaded so the matching below uses the stored selections; a position picked in
                // the dialog but not saved is replaced by the stored one.
                UserPreferences = _settingsService.UserPreferences.FirstOrDefault();

                // The settings service appends into the passed collection, which is why each list
                // is cleared first.
                _settingsService.GetPlayoutDevices(HeadsetPlayoutDevices);
                _settingsService.GetRecordDevices(HeadsetRecordDevices);

                _settingsService.GetPlayoutDevices(SpeakerPlayoutDevices);
                _settingsService.GetRecordDevices(SpeakerRecordDevices);

                _settingsService.GetPlayoutDevices(OnRingPlayoutDevices);
                _settingsService.GetCameraDevices(CameraDevices);

                // A stored MediaIndex is reused as the combo position only when it is not -1 and a
                // freshly enumerated device with the stored UniqueId still carries that index;
                // otherwise the first entry (0) is selected, so an unplugged device falls back
                // rather than pointing past the list.
                if (UserPreferences.HeadsetPlayoutSelection.MediaIndex != -1 &&
                    HeadsetPlayoutDevices.Any(i => i.MediaIndex == UserPreferences.HeadsetPlayoutSelection.MediaIndex &&
                        i.UniqueId == UserPreferences.HeadsetPlayoutSelection.UniqueId))
                {
                    HeadsetPlayoutSelectedItem = UserPreferences.HeadsetPlayoutSelection.MediaIndex;
                }
                else
                {
                    HeadsetPlayoutSelectedItem = 0;
                }

                if (UserPreferences.HeadsetRecordSelection.MediaIndex != -1 &&
                    HeadsetRecordDevices.Any(i => i.MediaIndex == UserPreferences.HeadsetRecordSelection.MediaIndex &&
                        i.UniqueId == UserPreferences.HeadsetRecordSelection.UniqueId))
                {
                    HeadsetRecordSelectedItem = UserPreferences.HeadsetRecordSelection.MediaIndex;
                }
                else
                {
                    HeadsetRecordSelectedItem = 0;
                }

                if (UserPreferences.SpeakerPlayoutSelection.MediaIndex != -1 &&
                    SpeakerPlayoutDevices.Any(i => i.MediaIndex == UserPreferences.SpeakerPlayoutSelection.MediaIndex &&
                        i.UniqueId == UserPreferences.SpeakerPlayoutSelection.UniqueId))
                {
                    SpeakerPlayoutSelectedItem = UserPreferences.SpeakerPlayoutSelection.MediaIndex;
                }
                else
                {
                    SpeakerPlayoutSelectedItem = 0;
                }

                if (UserPreferences.SpeakerRecordSelection.MediaIndex != -1 &&
                    SpeakerRecordDevices.Any(i => i.MediaIndex == UserPreferences.SpeakerRecordSelection.MediaIndex &&
                        i.UniqueId == UserPreferences.SpeakerRecordSelection.UniqueId))
                {
                    SpeakerRecordSelectedItem = UserPreferences.SpeakerRecordSelection.MediaIndex;
                }
                else
                {
                    SpeakerRecordSelectedItem = 0;
                }

                if (UserPreferences.OnRingPlayoutSelection.MediaIndex != -1 &&
                    OnRingPlayoutDevices.Any(i => i.MediaIndex == UserPreferences.OnRingPlayoutSelection.MediaIndex &&
                        i.UniqueId == UserPreferences.OnRingPlayoutSelection.UniqueId))
                {
                    OnRingPlayoutSelectedItem = UserPreferences.OnRingPlayoutSelection.MediaIndex;
                }
                else
                {
                    OnRingPlayoutSelectedItem = 0;
                }

                if (UserPreferences.CameraDeviceSelection.MediaIndex != -1 &&
                    CameraDevices.Any(i => i.MediaIndex == UserPreferences.CameraDeviceSelection.MediaIndex &&
                        i.UniqueId == UserPreferences.CameraDeviceSelection.UniqueId))
                {
                    CameraDeviceSelectedItem = UserPreferences.CameraDeviceSelection.MediaIndex;
                }
                else
                {
                    CameraDeviceSelectedItem = 0;
                }
                
            }
            catch (Exception)
            {
            }

            
        }
        private void BrowseRingtone()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Only .wav files are offered because the preview is played with SoundPlayer, which
            // plays WAV files.
            dlg.Filter = "WAV files (*.wav)|*.wav";
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();
   
            // Process open file dialog box results
            if (result == true)
            {
                // RingtoneLocation keeps the picked path, while the file itself is copied into
                // application data below.
                RingtoneLocation = dlg.FileName;
                if (RingtoneLocation != null)
                {
                    UserPreferences.usecustomringtone = true;

                  // Fixed destination that ShowRingtone reports and ResetRingtone deletes.
                  String fileLoc = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+ "\\CustomRingtone.wav";
               
                    try
                    {
                        // Picking the stored copy itself returns early, since the delete below
                        // would remove the only copy before it could be copied.
                        if (string.Equals(Path.GetFullPath(RingtoneLocation), Path.GetFullPath(fileLoc), StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                        // File.Copy without overwrite throws if the destination exists, so an
                        // existing copy is deleted first.
                        if (File.Exists(fileLoc))
                        {
                            File.Delete(fileLoc);
                            File.Copy(RingtoneLocation, fileLoc);
                        }
                        else
                        {
                            File.Copy(RingtoneLocation, fileLoc);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }
        }

        /// <summary>
        /// Turns off the custom flag and clears the path so PlayRingtone has nothing to play;
        /// File.Delete does not throw when the file is already absent.
        /// </summary>
        public void ResetRingtone()
        {
            UserPreferences.usecustomringtone = false;
            ShowResetButton = false;
            File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CustomRingtone.wav");
            RingtoneLocation = "";
        }
        public void PlayRingtone()
        {
            try
            {
                // Nothing plays when no ringtone path is set.
                if (!(RingtoneLocation == null|| RingtoneLocation == ""))
                {
                    string ringtone = RingtoneLocation;
                    //Play Sound
                    if (_sp == null)
                    {
                        // A player is created only when none exists, so repeated presses do not
                        // start overlapping loops; PlayLooping repeats until StopRingtone.
                        _sp = new System.Media.SoundPlayer(ringtone);
                        _sp.PlayLooping();
                    }
                }
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Resets _sp to null so a later PlayRingtone can start a fresh player; safe to call when
        /// nothing is playing.
        /// </summary>
        public void StopRingtone()
        {
            if (_sp != null)
            {
                _sp.Stop();
                _sp = null;
            }
        }
        /// <summary>
        /// Toggles the microphone test on MicPlaying; the audio service then reports levels through
        /// GetPeakValue events.
        /// </summary>
        private void TestMic()
        {
            try
            {
                if (!MicPlaying)
                {
                    _audioService.TestMicrophone();
                    MicPlaying = true;
                }
                else
                {
                    _audioService.StopMicrophoneTest();
                    // Zeroing Peak clears the meter at once, because no further peak events are
                    // expected after the test stops.
                    Peak = 0f;
                    MicPlaying = false;
                }
            }
            catch (Exception)
            {
                // Any failure leaves the toggle off, so the next press tries to start the test
                // again.
                MicPlaying = false;
            }
        }

        /// <summary>
        /// A device arrival or removal re-enumerates all lists; the event payload is not used.
        /// </summary>
        public void AudioDetectedEvent(MediaDeviceInfo info)
        {
            InitialiseMediaDevices();
        }

        /// <summary>
        /// Persists the selections, publishes the save events and then asks the dialog host to
        /// close; outer failures are caught and the dialog stays open.
        /// </summary>
        private void SavePreferences()
        {
            try
            {
                // Published before the selections are copied, so subscribers run before this
                // method stores the new values.
                _ea.GetEvent<SavePreferences>().Publish();

                try
                {
                    // Each selection stores the position, the device's unique id and name; the id
                    // is what InitialiseMediaDevices later checks the position against.
                    UserPreferences.HeadsetPlayoutSelection.MediaIndex = HeadsetPlayoutSelectedItem;
                    UserPreferences.HeadsetPlayoutSelection.UniqueId =
                        HeadsetPlayoutDevices[HeadsetPlayoutSelectedItem].UniqueId;
                    UserPreferences.HeadsetPlayoutSelection.DeviceName =
                        HeadsetPlayoutDevices[HeadsetPlayoutSelectedItem].DeviceName;

                    UserPreferences.HeadsetRecordSelection.MediaIndex = HeadsetRecordSelectedItem;
                    UserPreferences.HeadsetRecordSelection.UniqueId =
                        HeadsetRecordDevices[HeadsetRecordSelectedItem].UniqueId;
                    UserPreferences.HeadsetRecordSelection.DeviceName =
                        HeadsetRecordDevices[HeadsetRecordSelectedItem].DeviceName;

                    UserPreferences.SpeakerPlayoutSelection.MediaIndex = SpeakerPlayoutSelectedItem;
                    UserPreferences.SpeakerPlayoutSelection.UniqueId =
                        SpeakerPlayoutDevices[SpeakerPlayoutSelectedItem].UniqueId;
                    UserPreferences.SpeakerPlayoutSelection.DeviceName =
                        SpeakerPlayoutDevices[SpeakerPlayoutSelectedItem].DeviceName;

                    UserPreferences.SpeakerRecordSelection.MediaIndex = SpeakerRecordSelectedItem;
                    UserPreferences.SpeakerRecordSelection.UniqueId =
                        SpeakerRecordDevices[SpeakerRecordSelectedItem].UniqueId;
                    UserPreferences.SpeakerRecordSelection.DeviceName =
                        SpeakerRecordDevices[SpeakerRecordSelectedItem].DeviceName;

                    UserPreferences.OnRingPlayoutSelection.MediaIndex = OnRingPlayoutSelectedItem;
                    UserPreferences.OnRingPlayoutSelection.UniqueId =
                        OnRingPlayoutDevices[OnRingPlayoutSelectedItem].UniqueId;
                    UserPreferences.OnRingPlayoutSelection.DeviceName =
                        OnRingPlayoutDevices[OnRingPlayoutSelectedItem].DeviceName;

                    UserPreferences.CameraDeviceSelection.MediaIndex = CameraDeviceSelectedItem;
                    // Only the camera list is guarded for emptiness; an empty audio list throws on
                    // its index, and the inner catch skips the remaining assignments while the
                    // save continues.
                    if (CameraDevices.Count != 0)
                    {
                        UserPreferences.CameraDeviceSelection.UniqueId = CameraDevices[CameraDeviceSelectedItem].UniqueId;
                        UserPreferences.CameraDeviceSelection.DeviceName =
                            CameraDevices[CameraDeviceSelectedItem].DeviceName;
                    }

                }
                catch (Exception)
                {
                }

                // Written even when the inner copy stopped early, so earlier selections in the
                // sequence are still saved.
                _settingsService.UpdatePreferences(UserPreferences);
                _ea.GetEvent<SaveSettingsEvent>().Publish();

                // "false" maps to ButtonResult.Cancel in CloseDialog.
                CloseDialog("false");
            }
            catch (Exception)
            {
            }
        }

        private void CancelDialog()
        {
            CloseDialog("false");
        }

        /// <summary>
        /// Case-insensitive: "true" gives OK, "false" gives Cancel, and null or any other text
        /// gives None.
        /// </summary>
        protected virtual void CloseDialog(string parameter)
        {
            ButtonResult result = ButtonResult.None;

            if (parameter?.ToLower() == "true")
                result = ButtonResult.OK;
            else if (parameter?.ToLower() == "false")
                result = ButtonResult.Cancel;

            RaiseRequestClose(new DialogResult(result));
        }

        public virtual void RaiseRequestClose(IDialogResult dialogResult)
        {
            RequestClose?.Invoke(dialogResult);
        }

        /// <summary>
        /// The dialog may close at any time; nothing is checked first.
        /// </summary>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Stops a looping ringtone preview so it does not keep playing after the window closes.
        /// </summary>
        public virtual void OnDialogClosed()
        {
            StopRingtone();
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            var list = _settingsService.UserPreferences;
        }
        /// <summary>
        /// Bound level for the microphone meter; HandlePeakValueEvent scales it and TestMic resets
        /// it.
        /// </summary>
        public float Peak
        {
            get { return peak; }
            set { SetProperty(ref peak, value); }
        }

        /// <summary>
        /// The raw peak is scaled by 100 and values below 5 become 0, e.g. 0.03 gives 3 and shows
        /// 0, while 0.42 shows 42.
        /// </summary>
        private void HandlePeakValueEvent(float peakValue)
        {
            MicActive = true;
            Peak = peakValue * 100;

            if (Peak < 5)
            {
                Peak = 0;
            }
        }

        /// <summary>
        /// Toggles the speaker test on AudioPlaying; output levels then arrive through
        /// GetSoundOutputValue events.
        /// </summary>
        private void Play()
        {
            if (!AudioPlaying)
            {
                _audioService.OpenFile();
                AudioPlaying = true;
            }
            else
            {
                _audioService.StopPlayingSound();
                AudioPlaying = false;
            }
        }

        /// <summary>
        /// The level is scaled by 100 and offset by 30, and anything below 31 becomes 0, e.g. 0.005
        /// gives 30.5 and shows 0, while 0.2 shows 50.
        /// </summary>
        private void HandleSoundOutputEvent(float speakervolume)
        {
            AudioActive = true;
            Volume = (speakervolume * 100) + 30;

            if (Volume < 31)
            {
                Volume = 0;
            }
        }
        /// <summary>
        /// Sends the slider value to the audio detector, the same source the constructor reads it
        /// from.
        /// </summary>
        private void VolumeChanged()
        {
            _audioDetector.SetVolume(SliderVolume);
        }


        /// <summary>
        /// This method opens a new window to edit a shortcut key
        /// </summary>
        /// <param name="shortcutKey"></param>
        private void EditShortcutKey(ShortcutKey shortcutKey)
        {
            // The key is passed under "ShortcutKey" and shown modally in the "NoLogoWindow" window
            // type; the result callback does nothing, so edits are not read back here.
            DialogParameters parameters = new DialogParameters()
            {
                {"ShortcutKey", shortcutKey}
            };

            //Create pop up for shortcut key window
            _dialogService.ShowDialog("EditShortcutKey", parameters, r =>
            {
            }, "NoLogoWindow");
        }

        #endregion
    }
}
