/*
 * Sits between the UI and two back ends: a SIP control for media devices and a database service
 * for stored settings and history. The device methods ask the SIP control for a count, then fetch
 * each device's name by index and append one MediaDeviceInfo per index to a caller-supplied
 * collection. Each collection property re-reads the database on every get, keeps the result in its
 * backing field and returns it. GetProfile and ActiveProfile search only the cached _sipprofiles
 * field, so SIPAccounts must be read before them. Writes are forwarded to the database under a
 * lock on this instance, and SaveChanges blocks until the database commits.
 */
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System.Collections.ObjectModel;
using System.Linq;


namespace WelvoRix.Services
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Filled only by the SIPAccounts getter or setter; GetProfile and ActiveProfile read it
        /// and return null while it is still null.
        /// </summary>
        private ObservableCollection<Profile>? _sipprofiles;
        private ObservableCollection<Profile>? _shortcutkeysettings;
        private IDbContextService? _database;
        private ISipControl? _sipControl;
        private IAppConfiguration? _appConfig;
        private IInitialCredentialsProvider _credentialsProvider;
        /// <summary>
        /// Each backing field below holds the last collection loaded by its property getter, or the
        /// value last assigned through its setter.
        /// </summary>
        private ObservableCollection<Preferences>? _preferences;
        private ObservableCollection<CallSummary>? _callsummaries;
        private ObservableCollection<MessageSummary>? _messagesummaries;
        private ObservableCollection<Config>? _config;
       
        /// <summary>
        /// Stores the four dependencies as given; every other member relies on them.
        /// </summary>
        public SettingsService(IDbContextService database, ISipControl sipControl, IAppConfiguration appConfig, IInitialCredentialsProvider credentialsProvider)
        {
            _database = database;
            _sipControl = sipControl;
            _appConfig = appConfig;
            _credentialsProvider = credentialsProvider;
        }

        public IInitialCredentialsProvider CredentialsProvider()
        {
            return _credentialsProvider;
        }

        public IAppConfiguration AppConfig()
        {
            return _appConfig;
        }
       

        //Get Media Devices and add to list

        public void GetCameraDevices(ObservableCollection<MediaDeviceInfo> mci)
        {
            // The count is re-queried on every pass of the loop condition, so a device added or
            // removed during enumeration changes how many indexes are visited.
            for (int index = 0; index < NumCameraDevices(); index++)
            {
                // A fresh WindowsDeviceInfo is passed by ref for each index, so the SIP control
                // fills it and no name or id carries over from the previous device.
                WindowsDeviceInfo info = new WindowsDeviceInfo();
                CameraDeviceName(index, ref info);
                MediaDeviceInfo media = new MediaDeviceInfo
                {
                    MediaIndex = index,
                    DeviceName = info.DeviceName,
                    UniqueId = info.UniqueId
                };
                // The collection is appended to, not cleared, so calling this twice on the same
                // collection lists each camera twice.
                mci.Add(media);
            }
        }

        public void GetPlayoutDevices(ObservableCollection<MediaDeviceInfo> mpd)
        {
            // Same pattern as the camera loop: the index is both the lookup key for
            // PlayoutDeviceName and the MediaIndex later passed to SetPlayoutDevice.
            for (int index = 0; index < NumPlayoutDevices(); index++)
            {
                WindowsDeviceInfo info = new WindowsDeviceInfo();
                PlayoutDeviceName(index, ref info);
                MediaDeviceInfo media = new MediaDeviceInfo
                {
                    MediaIndex = index,
                    DeviceName = info.DeviceName,
                    UniqueId = info.UniqueId
                };
                mpd.Add(media);
            }
        }

        public void GetRecordDevices(ObservableCollection<MediaDeviceInfo> mrd)
        {
            // Same pattern for recording devices; the stored MediaIndex is the value
            // SetRecordingDevice expects.
            for (int index = 0; index < NumRecordDevices(); index++)
            {
                WindowsDeviceInfo info = new WindowsDeviceInfo();
                RecordDeviceName(index, ref info);
                MediaDeviceInfo media = new MediaDeviceInfo
                {
                    MediaIndex = index,
                    DeviceName = info.DeviceName,
                    UniqueId = info.UniqueId
                };
                mrd.Add(media);
            }
        }

        public void SetPlayoutDevice(int index)
        {
            _sipControl.SetPlayoutDevice(index);
        }

        /// <summary>
        /// Both the quality and the device index go to the SIP control unchanged.
        /// </summary>
        public void SetCameraDevice(int quality, int index)
        {
            _sipControl.SetCameraDevice(quality, index);
        }

        public void SetRecordingDevice(int index)
        {
            _sipControl.SetRecordingDevice(index);
        }

        private void CameraDeviceName(int index, ref WindowsDeviceInfo info)
        {
            _sipControl.CameraDeviceName(index, ref info);
        }

        private void PlayoutDeviceName(int index, ref WindowsDeviceInfo info)
        {
            _sipControl.PlayoutDeviceName(index, ref info);
        }

        private void RecordDeviceName(int index, ref WindowsDeviceInfo info)
        {
            _sipControl.RecordDeviceName(index, ref info);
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

        // Get SIP Accounts
        public ObservableCollection<Profile> SIPAccounts
        {
            get
            {
                // Uses the same lock as the write methods, so the reload cannot overlap a database
                // update made through this service.
                lock (this)
                {
                    if (_database != null)
                    {
                        // Profiles whose Config flag is true are left out of the account list.
                        var profiles = _database.GetSIPAccounts().Where(x => x.Config == false);
                        // A new collection is built on each get, so a collection obtained earlier
                        // is not refreshed; it also replaces the cache used by GetProfile and
                        // ActiveProfile.
                        _sipprofiles = new ObservableCollection<Profile>(profiles);

                    }
                    // When _database is null this returns whatever was last assigned through the
                    // setter, which may be null.
                    return _sipprofiles;
                }
            }
            set { _sipprofiles = value; }
        }

        // Preferences
        public ObservableCollection<Preferences> UserPreferences
        {
            get
            {
                lock (this)
                {
                    if (_database != null)
                    {
                        // Each get replaces the cached field with the database's current
                        // preferences.
                        _preferences = _database.GetPreferences();

                    }
                    return _preferences;
                }
            }
            set { _preferences = value; }
        }

        // Config
        public ObservableCollection<Config> Config
        {
            get
            {
                lock (this)
                {
                    if (_database != null)
                    {
                        // The database result replaces the cached config on every read.
                        _config = _database.GetConfig();

                    }
                    return _config;
                }
            }
            set { _config = value; }
        }

        // CallSummaries
        public ObservableCollection<CallSummary> CallSummaries
        {
            get
            {
                lock (this)
                {
                    if (_database != null)
                    {
                        // Call summaries are reloaded from the database each time this property is
                        // read.
                        _callsummaries = _database.GetCallSummaries();

                    }
                    return _callsummaries;
                }
            }
            set { _callsummaries = value; }
        }

        // MessageSummaries
        public ObservableCollection<MessageSummary> MessageSummaries
        {
            get
            {
                lock (this)
                {
                    if (_database != null)
                    {
                        // Message summaries are likewise reloaded on every read.
                        _messagesummaries = _database.GetMessageSummaries();

                    }
                    return _messagesummaries;
                }
            }
            set { _messagesummaries = value; }
        }

        public Profile? GetProfile(int profileId)
        {
            // Reads the cached list without taking the lock and without reloading from the
            // database.
            if (_sipprofiles != null)
            {
                foreach (Profile p in _sipprofiles)
                {
                    // A profile's own push ids are checked before its own ProfileId. With
                    // PushProfileList {5: [12, 13]}, GetProfile(13) returns the profile whose
                    // ProfileId is 5. Profiles without an entry get an empty list, so only their
                    // ProfileId is compared.
                    foreach (int id in PushProfileList.GetValueOrDefault(p.ProfileId) ?? new List<int>())
                    {
                        if (id == profileId)
                        {
                            // The first profile in collection order whose push ids or ProfileId
                            // match wins.
                            return p;
                        }
                    }
                
                    if (p.ProfileId == profileId)
                    {
                        return p;
                    }
                }
            }
            return null;
        }

        public Profile? ActiveProfile()
        {
            Profile? activeProfile = null;
            if (_sipprofiles != null)
            {
                // The loop does not stop at the first match, so if several profiles are active the
                // last one in the list is returned.
                foreach (Profile p in _sipprofiles)
                {
                    if (p.active)
                    {
                        activeProfile = p;
                    }
                }
                // When no profile is flagged active, the first profile is chosen instead.
                if (activeProfile == null && _sipprofiles.Count > 0)
                {
                    activeProfile = _sipprofiles.FirstOrDefault();
                    // This sets the flag only on the in-memory object; nothing in this method
                    // writes it to the database.
                    activeProfile.active = true;
                }
            }
            // Null when the cache is null or empty.
            return activeProfile;
        }

        // Used to store user preferences
        public void UpdatePreferences(Preferences p)
        {
            lock (this)
            {
				// Stages the change only; SaveChanges performs the commit.
				_database.UpdatePreferences(p);
			}
        }

        // Used to update config 
        public void UpdateConfig(Config c)
        {
            lock (this)
            {
                _database.UpdateConfig(c);
            }
        }

        public void UpdateCallSummary(CallSummary summary)
        {
            lock (this)
            {
                _database.UpdateCallSummary(summary);
            }
        }

        public void UpdateMessageSummary(MessageSummary summary)
        {
            lock (this)
            {
                _database.UpdateMessageSummary(summary);
            }
        }

        public void RemoveMessageSummary(MessageSummary ms)
        {
            lock (this)
            {
                _database.RemoveMessageSummary(ms);
            }
        }

        public void UpdateSIPAccount(Profile p)
        {
            lock (this)
            {
                _database.UpdateSIPAccount(p);
            }
        }

        public void RemoveSIPAccount(Profile p)
        {
            lock (this)
            {
                _database.RemoveSIPAccount(p);
            }
        }

        public void RemoveCallSummary(CallSummary cs)
        {
            lock (this)
            {
                _database.RemoveCallSummary(cs);
            }
        }

        public void SaveChanges()
        {
            lock (this)
            {
                // Blocks the calling thread on the asynchronous save. GetAwaiter().GetResult()
                // rethrows the task's exception directly rather than wrapped in an
                // AggregateException, and the lock stays held until the save finishes.
                _database.SaveChanges().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Push profile ids registered for each real profile, keyed by its ProfileId.
        /// </summary>
        public Dictionary<int, List<int>> PushProfileList { get; set; } = new Dictionary<int, List<int>>();

        /// <summary>
        /// Like the other update and remove methods, this forwards one item to the database under
        /// the shared lock.
        /// </summary>
        public void UpdateShortcutKey(ShortcutKey key)
        {
            lock (this)
            {
                _database.UpdateShortcutKey(key);
            }
        }

        public void UpdateDialRule(DialRule rule)
        {
            lock (this)
            {
                _database.UpdateDialRule(rule);
            }
        }

        public void RemoveDialRule(DialRule rule)
        {
            lock (this)
            {
                _database.RemoveDialRule(rule);
            }
        }

        /// <summary>
        /// The view object is passed straight to the database's audio codec update; there is no
        /// conversion in between.
        /// </summary>
        public void UpdateAudioCodecView(AudioCodecView codec)
        {
            lock (this)
            {
                _database.UpdateAudioCodec(codec);
            }
        }

        public void RemoveAudioCodecView(AudioCodecView codec)
        {
            lock (this)
            {
                _database.RemoveAudioCodec(codec);
            }
        }

        public void UpdateAudioMobileCodecView(AudioMobileCodecView codec)
        {
            lock (this)
            {
                _database.UpdateAudioMobileCodec(codec);
            }
        }

        public void RemoveAudioMobileCodecView(AudioMobileCodecView codec)
        {
            lock (this)
            {
                _database.RemoveAudioMobileCodec(codec);
            }
        }

        public void UpdateVideoCodecView(VideoCodecView codec)
        {
            lock (this)
            {
                _database.UpdateVideoCodec(codec);
            }
        }

        public void RemoveVideoCodecView(VideoCodecView codec)
        {
            lock (this)
            {
                _database.RemoveVideoCodec(codec);
            }
        }

        public void UpdateVideoMobileCodecView(VideoMobileCodecView codec)
        {
            lock (this)
            {
                _database.UpdateVideoMobileCodec(codec);
            }
        }

        public void RemoveVideoMobileCodecView(VideoMobileCodecView codec)
        {
            lock (this)
            {
                _database.RemoveVideoMobileCodec(codec);
            }
        }

        /// <summary>
        /// Works by profile id rather than by a single codec, removing every audio codec the
        /// database has for that profile.
        /// </summary>
        public void RemoveAudioCodecs(int profileId)
        {
            lock (this)
            {
                _database.RemoveAudioCodecs(profileId);
            }
        }

        /// <summary>
        /// Removes every video codec the database holds for the given profile id.
        /// </summary>
        public void RemoveVideoCodecs(int profileId)
        {
            lock (this)
            {
                _database.RemoveVideoCodecs(profileId);
            }
        }

        public void UpdateCallDetail(CallDetail detail)
        {
            lock (this)
            {
                _database.UpdateCallDetail(detail);
            }
        }

        public void UpdateHelpLink(HelpLink h)
        {
            lock (this)
            {
                _database.UpdateHelpLink(h);
            }
        }

        public void RemoveHelpLink(HelpLink h)
        {
            lock (this)
            {
                _database.RemoveHelpLink(h);
            }
        }

        /// <summary>
        /// Clears all call summaries in one call. The cached _callsummaries field is left as it is
        /// until CallSummaries is read again.
        /// </summary>
        public void RemoveCallSummaries()
        {
            lock (this)
            {
                _database.RemoveCallSummaries();
            }
        }

    }
}
