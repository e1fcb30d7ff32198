/*
 * Call records and live call state shared with the rest of the app. CallDetail is one stored call,
 * whose UI-only members are marked NotMapped and raise PropertyChanged for binding.
 * CallDisplayInfo holds the changing state of a call on screen; only some of its members notify.
 * CallGroup gathers call ids around a primary call. The small timer holder classes pair a call id
 * with a System.Threading.Timer. MediaTimerStop and MediaTimerCallback share one Monitor lock on
 * the CallDetail instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Threading;
using Prism.Events;

namespace welvorix.core
{
    /// <summary>
    /// Holds one optional timer for a call display; the base constructor leaves _Timer null, so
    /// StopTimer on a new instance does nothing.
    /// </summary>
    public class CallBaseTimer
    {
        /// <summary>
        /// Protected so derived classes can assign it; StopTimer is the only shown code that
        /// releases it.
        /// </summary>
        protected System.Threading.Timer _Timer;

        public CallBaseTimer()
        {

        }

        /// <summary>
        /// Can be called more than once: the first call disposes the timer and nulls the field, and
        /// later calls see null and return.
        /// </summary>
        public void StopTimer()
        {
            if (_Timer != null)
            {
                _Timer.Dispose();
                _Timer = null;
            }
        }
    }

    /// <summary>
    /// One call as stored in history, plus the playback state of its recording; NotMapped members
    /// are left out of the database schema.
    /// </summary>
    public class CallDetail : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string name { get; set; }
        public string number { get; set; }
        public string sipAccount { get; set; }
        public string phonetype { get; set; }
        public CallType callType { get; set; }
        public DateTime startdate { get; set; }
        public DateTime endDate { get; set; }
        public int profileId { get; set; }
        public string endCallState { get; set; }
        public string remoteUser { get; set; }
        public string sipAddress { get; set; }
        public int callId { get; set; }

        private System.Threading.Timer _mediaTimer;
        /// <summary>
        /// The setter raises PropertyChanged, but MediaTimerStart and MediaTimerStop write
        /// _mediaTimer directly, so those changes do not notify.
        /// </summary>
        [NotMapped]
        public System.Threading.Timer MediaTimer
        {
            get { return _mediaTimer; }
            set
            {
                _mediaTimer = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MediaTimers"));
            }
        }

        /// <summary>
        /// Used as both the first delay and the repeat period of the media timer.
        /// </summary>
        public const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1 * 1000; //1 sec

        public void MediaTimerStart()
        {
            // Fires after 1000 ms and then every 1000 ms until disposed. The lambda ignores the
            // timer's state argument and passes this instead. Any timer already in the field is
            // replaced, so MediaTimerStop reaches only the latest one.
            _mediaTimer = new System.Threading.Timer(                // create a timer that will call the the following code
                                    (a) => { MediaTimerCallback(this); },
                                    null,                             // none
                                    ONE_SECOND_TIME_INTERVAL_MILLISECONDS,      // after this delay
                                    ONE_SECOND_TIME_INTERVAL_MILLISECONDS       // and every this interval  (for ever)
            );
        }

        /// <summary>
        /// Uses TryEnter instead of Enter, so the call never blocks. If a callback holds the lock
        /// at that moment, the method returns and the timer keeps running.
        /// </summary>
        public void MediaTimerStop()
        {
            //Prevent multiple entry
            if (Monitor.TryEnter(this))
            {
                try
                {
                    if (_mediaTimer != null)
                    {
                        _mediaTimer.Dispose();
                    }
                    // Nulled even when the field was already null, which keeps a second stop a
                    // no-op.
                    _mediaTimer = null;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // In finally so the lock is released even if Dispose throws; that exception is
                    // swallowed by the empty catch.
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Locks on the same object as MediaTimerStop, so a tick that overlaps a stop, or a slower
        /// earlier tick, is skipped rather than queued.
        /// </summary>
        private void MediaTimerCallback(object state)
        {
            //Prevent multiple entry
            if (Monitor.TryEnter(this))
            {
                try
                {
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        private object _audioFile;
        [NotMapped]
        public object AudioFile
        {
            get { return _audioFile; }
            set { _audioFile = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AudioFile")); }
        }

        private TimeSpan _duration;
        [NotMapped]
        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Duration")); }
        }
        private double _position;
        [NotMapped]
        public double Position
        {
            get { return _position; }
            set { _position = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position")); }
        }
        private int _maxVal;
        [NotMapped]
        public int maxVal
        {
            get { return _maxVal; }
            set { _maxVal = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("maxVal")); }
        }
        private bool _filePlaying;
        /// <summary>
        /// Unlike the playback members above, filePlaying, recordFile and recordFileName carry no
        /// NotMapped attribute, so they stay part of the mapped record.
        /// </summary>
        public bool filePlaying
        {
            get { return _filePlaying; }
            set { _filePlaying = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("filePlaying")); }
        }
        private bool _recordFile;
        public bool recordFile
        {
            get { return _recordFile; }
            set { _recordFile = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("recordFile")); }
        }
        private string _recordFileName = String.Empty;
        public string recordFileName
        {
            get { return _recordFileName; }
            set { _recordFileName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("recordFileName")); }
        }

        public bool forwarded { get; set; }
        public string forwardNumber { get; set; }

        public Guid ContactIdentifier { get; set; }

        /// <summary>
        /// CallSummaryId holds the key of the owning CallSummary, and Summary is the object
        /// reference to it.
        /// </summary>
        public int CallSummaryId { get; set; }
        public CallSummary Summary { get; set; }

        private object _mediaPlayer;
        [NotMapped]
        public object MediaPlayer
        {
            get { return _mediaPlayer; }
            set
            {
                _mediaPlayer = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MediaPlayer"));
            }
        }
        private object _positioncallback;
        [NotMapped]
        public object PositionCallback
        {
            get { return _positioncallback; }
            set
            {
                _positioncallback = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PositionCallback"));
            }
        }
        private double _count;
        [NotMapped]
        public double Count
        {
            get { return _count; }
            set
            {
                _count = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            }
        }

        /// <summary>
        /// Gives every string member an empty value so readers need no null checks before comparing
        /// or showing them.
        /// </summary>
        public CallDetail()
        {
            name = "";
            number = "";
            sipAccount = "";
            phonetype = "";
            // A new record is MISSED until code sets another type.
            callType = CallType.MISSED; // missed,received,dialled
            // -1 in profileId and callId marks "not yet assigned", because real ids are assigned
            // elsewhere.
            profileId = -1;
            endCallState = "";
            remoteUser = "";
            sipAddress = "";
            callId = -1;
            recordFile = false;
            recordFileName = "";
            forwarded = false;
            forwardNumber = "";
            ContactIdentifier = Guid.Empty;
            filePlaying = false;
        }
    }

    /// <summary>
    /// Pairs a contact with one of its numbers, for a menu action on a call entry.
    /// </summary>
    public class CallDetailMenuInfo
    {
        public PersonModel Contact { get; set; }
        public PersonDetail ContactNumber { get; set; }
    }

    /// <summary>
    /// Links a call id to the timer that drives its in-call clock, so the right timer can be found
    /// and disposed by call id.
    /// </summary>
    public class InCallTimerData
    {
        public int _callId;
        public System.Threading.Timer _incalltimer;
        public InCallTimerData(int callId, System.Threading.Timer t)
        {
            _callId = callId;
            _incalltimer = t;
        }
    }

    /// <summary>
    /// Same pairing as InCallTimerData, for the recording clock.
    /// </summary>
    public class RecordCallTimerData
    {
        public int _callId;
        public System.Threading.Timer _recordtimer;
        public RecordCallTimerData(int callId, System.Threading.Timer t)
        {
            _callId = callId;
            _recordtimer = t;
        }
    }

    /// <summary>
    /// Live state of one call on screen. The properties with backing fields raise PropertyChanged
    /// for data binding. The many public fields and the auto-properties accountName, HoldState and
    /// MuteState do not, so a change to them reaches the UI only through another notifying
    /// property.
    /// </summary>
    public class CallDisplayInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Observable backing fields for properties that drive UI
        private CallDisplayState _state;
        private string _stateString = string.Empty;
        private string _calledPartyString = string.Empty;
        private string _inCallTimeString = string.Empty;
        private string _recordTimeString = string.Empty;
        private Guid _contactId;
        private bool _triggerEvent;

        /// <summary>
        /// A list instead of a single id, so one display can cover several call ids.
        /// </summary>
        public List<int> callId = new List<int>();

        public string username;
        public string dialledNumber = string.Empty;
        public string sipAddress;
        public string statusText;
        public string phonelabel;
        public string codecName;
        public bool inBackground;

        public DateTime startDate;
        public DateTime endDate;

        /// <summary>
        /// Each notifying setter raises PropertyChanged even when the new value equals the old one.
        /// </summary>
        public CallDisplayState state
        {
            get => _state;
            set { _state = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(state))); }
        }
        public string stateString
        {
            get => _stateString;
            set { _stateString = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(stateString))); }
        }
        public string calledPartyString
        {
            get => _calledPartyString;
            set { _calledPartyString = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(calledPartyString))); }
        }
        public string inCallTimeString
        {
            get => _inCallTimeString;
            set { _inCallTimeString = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(inCallTimeString))); }
        }
        public string recordTimeString
        {
            get => _recordTimeString;
            set { _recordTimeString = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(recordTimeString))); }
        }
        public string accountName { get; set; }
        public Guid contactId
        {
            get => _contactId;
            set { _contactId = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(contactId))); }
        }
        public CallType callDirection;      // incoming,outgoing

        public int count;
        public int seconds;
        public int minutes;
        public int hours;
        public int code;

        /// <summary>
        /// Auto-properties with no notification, so bindings are not told when they change.
        /// </summary>
        public bool HoldState { get; set; }
        public bool MuteState { get; set; }

        public bool establishedState;
        public bool dtmfState;

        public int profileId;
        /// <summary>
        /// A value of 0 or -1 here is set by other code; this class only stores it.
        /// </summary>
        public int pushOrigProfId; // if its a push call, this is where it should go
        public bool useThisProfile;
        public string endCallState;
        public string remoteUser;
        public string remoteDomain;
        public string callIdTag;
        public bool pushCall;
        public bool nonZeroCallDuration;
        public bool videoopen;
        public bool buttonsopen;
        public bool triggerEvent
        {
            get => _triggerEvent;
            set { _triggerEvent = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(triggerEvent))); }
        }

        public bool mp3File;
        public bool recordBtnActive;

        public int recordCount; // counts using 100ms timer to a second
        public int recordSeconds;
        public int recordMinutes;
        public int recordHours;

        public bool recording; // slight misnomer - recording triggers a timer which updates the clock
        public string mp3FileName;

        public bool forwarded;
        public string forwardNumber;

        public int referrerCallId; // if the call was transferred by another party, remember so we can notify them 
                                   // (and close the call op our end - if we open a separate dialog it can take over 
                                   //  when its the main call closed, remember that code)

        // Stats
        public string codecDisplayrecv;
        public string codecDisplaysend;
        public int recvrate;
        public int sendrate;

        // Call Routing
        public bool autoSpeaker = false;

        // Video
        public bool videoEnabled = false;
        public bool offerVideo = false;
        public bool videoActive = false;
        public bool sendingVideo = false; // refers to our own image
        public bool remoteringing = false; // got a remote ringing message

        public object Connection;
        public CallBaseTimer incallTimer;
        public CallBaseTimer recordTimer;

        /// <summary>
        /// Sets strings through their setters, so PropertyChanged fires during construction; no
        /// handler can be attached yet, so nothing observes it.
        /// </summary>
        public CallDisplayInfo()
        {
            dialledNumber = "";
            stateString = "";
            calledPartyString = "";
            inCallTimeString = "";
            codecName = "";
            accountName = "";
            username = "";
            sipAddress = "";
            statusText = "";
            phonelabel = "";
            endCallState = "";
            remoteUser = "";
            remoteDomain = "";
            callIdTag = "";
            mp3FileName = "";
            forwardNumber = "";
            codecDisplayrecv = "";
            codecDisplaysend = "";
            callId = new List<int>();
            recordTimeString = "";
            // Both timer holders are created up front, so StopTimer can be called on them without
            // a null check.
            incallTimer = new CallBaseTimer();
            recordTimer = new CallBaseTimer();
        }
    }

    /// <summary>
    /// Groups related calls by id under one primary call.
    /// </summary>
    public class CallGroup
    {
        /// <summary>
        /// A HashSet, so adding the same call id twice keeps one entry.
        /// </summary>
        public HashSet<int> mGroup;
        public int primaryCall;

        public int tagged;       // using this for call group considerations
        /// <summary>
        /// Records p as primaryCall but does not add it to mGroup; the group starts empty.
        /// </summary>
        public CallGroup(int p)
        {
            mGroup = new HashSet<int>();
            primaryCall = p;
        }
    }
}
