/*
 * Describes one call-history entry: the stored call fields (parties, dates, type, recording file
 * name, forwarding, contact and summary link) plus recording playback state marked [NotMapped],
 * which is excluded from database mapping. Bindable members raise PropertyChanged after each set,
 * while the plain auto-properties do not. MediaTimerStart and MediaTimerStop manage a one-second
 * System.Threading.Timer. Its callback and the stop both use Monitor.TryEnter on this instance, so
 * a call that finds the lock already held returns without waiting.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using System.Threading;
using WelvoRix.Core;

namespace WelvoRix.Core;

public class CallDetail : INotifyPropertyChanged
{
    /// <summary>
    /// Set by MediaTimerStart and cleared by MediaTimerStop; the MediaTimer setter only stores the
    /// value and notifies.
    /// </summary>
    private Timer _mediaTimer;
    public const int ONE_SECOND_TIME_INTERVAL_MILLISECONDS = 1000;

    [NotMapped]
    public Timer MediaTimer
    {
        get { return _mediaTimer; }
        set
        {
            _mediaTimer = value;
            PropertyChanged?.Invoke(this, new(nameof(MediaTimer)));
        }
    }
    private object _audioFile;
    TimeSpan _duration;
    double _position;
    int _maxVal;
    bool _filePlaying;
    bool _recordFile;
    string _recordFileName;
    object? _mediaPlayer;
    object? _positioncallback;
    double _count;

    /// <summary>
    /// Method to Start a new timer call back for incremental seconds.
    /// </summary>
    public void MediaTimerStart()
    {
        // The timer first fires after one second and then every 1000 ms on a thread-pool thread;
        // the lambda ignores its state argument and passes this instance instead. Writing the
        // field directly raises no PropertyChanged for MediaTimer, and calling this method again
        // puts a new timer in the field.
        _mediaTimer = new Timer(c => MediaTimerCallback(this), null, ONE_SECOND_TIME_INTERVAL_MILLISECONDS, ONE_SECOND_TIME_INTERVAL_MILLISECONDS);
    }

    /// <summary>
    /// Method to Stop the timer call back for incremental seconds.
    /// </summary>
    public void MediaTimerStop()
    {
        // TryEnter does not block: if the callback or another caller holds the lock on this
        // instance, the timer is neither disposed nor cleared on this call.
        if (Monitor.TryEnter(this))
        {
            try
            {
                if (_mediaTimer != null)
                {
                    _mediaTimer.Dispose();
                }
                // Cleared after disposal so a later stop sees null and skips Dispose.
                _mediaTimer = null;
            }
            catch (Exception)
            {
               
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    private void MediaTimerCallback(object? state)
    {
        // TryEnter lets a tick that overlaps a still-running tick, or a stop in progress, return
        // immediately instead of waiting for the lock.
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

    [NotMapped]
    public object AudioFile
    {
        get { return _audioFile; } set { _audioFile = value; PropertyChanged?.Invoke(this, new(nameof(AudioFile))); }
    }
    [NotMapped]
    public TimeSpan Duration { get => _duration; set { _duration = value; PropertyChanged?.Invoke(this, new(nameof(Duration))); } }
    [NotMapped]
    public double Position { get => _position; set { _position = value; PropertyChanged?.Invoke(this, new(nameof(Position))); } }
    [NotMapped]
    public int maxVal { get => _maxVal; set { _maxVal = value; PropertyChanged?.Invoke(this, new(nameof(maxVal))); } }
    public bool filePlaying { get => _filePlaying; set { _filePlaying = value; PropertyChanged?.Invoke(this, new(nameof(filePlaying))); } }
    public bool recordFile { get => _recordFile; set { _recordFile = value; PropertyChanged?.Invoke(this, new(nameof(recordFile))); } }
    public string recordFileName { get => _recordFileName; set { _recordFileName = value; PropertyChanged?.Invoke(this, new(nameof(recordFileName))); } }
    public CallType callType { get; set; }
    public DateTime startdate { get; set; }
    public DateTime endDate { get; set; }
    public int Id { get; set; }
    public string name { get; set; }
    public string number { get; set; }
    public string sipAccount { get; set; }
    public string phonetype { get; set; }
    public int profileId { get; set; }
    public string endCallState { get; set; }
    public bool forwarded { get; set; }
    public string forwardNumber { get; set; }
    public string remoteUser { get; set; }
    public string sipAddress { get; set; }
    public Guid ContactIdentifier { get; set; }
    [NotMapped]
    public object? MediaPlayer {
        get { return _mediaPlayer; } set { _mediaPlayer = value; PropertyChanged?.Invoke(this, new(nameof(MediaPlayer))); } }

    [NotMapped]
    public object? PositionCallback {
        get { return _positioncallback; } set { _positioncallback = value; PropertyChanged?.Invoke(this, new(nameof(PositionCallback))); } }
    public int callId { get; set; }
    [NotMapped]
    public double Count { get => _count; set { { _count = value; PropertyChanged?.Invoke(this, new(nameof(Count))); } } }
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Starts every string at empty rather than null, profileId and callId at -1, callType at
    /// MISSED and ContactIdentifier at Guid.Empty; Id, CallSummaryId, Summary and both dates keep
    /// their type defaults.
    /// </summary>
    public CallDetail()
    {
        name = "";
        number = "";
        sipAccount = "";
        phonetype = "";
        callType = CallType.MISSED;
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
    public int CallSummaryId { get; set; }
    public CallSummary Summary { get; set; }
}
