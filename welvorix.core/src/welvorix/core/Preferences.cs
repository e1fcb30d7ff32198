/*
 * Application-wide settings for call and message behaviour, audio and video device choices, push
 * and DNS options, language and keyboard shortcuts. The parameterless constructor sets the working
 * defaults, and these override several field initialisers: incomingCallsMode becomes Push,
 * TelecomMode becomes Default, language becomes English and autoStart becomes true. The
 * constructor taking an IStringResource runs that one first and then seeds six localised shortcut
 * keys. Of all members only ShortcutKeys raises PropertyChanged, so every other setting changes
 * without notification.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace welvorix.core;

public class Preferences : INotifyPropertyChanged
{
    public bool awake = false;
    public int Id { get; set; }
    public bool singletouch = false;
    public bool contactImage = false;
    public bool autoStart = false;
    public bool lowbitrate = true;
    public bool proversion = false;
    public bool enableIPV6 = false;
    public bool usecustomringtone = false;
    public bool siplog { get; set; }
    public bool playRingtone { get; set; }
    public bool SpeakerMode { get; set; }
    public bool verifytls { get; set; }
    public bool enableGlobalVideo { get; set; }
    public bool enableGlobalSMS { get; set; }
    public bool licensed { get; set; }
    public DateTime? lastPushProbeUtc { get; set; }
    public bool customdns { get; set; }

    public string ringtone = "";
    public string audiomode = "";
    public bool StartupEnabled { get; set; }
    public bool EnterSendMessage { get; set; }
    public bool EnterNewLine { get; set; }
    public bool IncomingCallsAlerts { get; set; }
    public bool MessageAlerts { get; set; }
    public bool CallWaitingSounds { get; set; }
    public bool IncomingCallSounds { get; set; }
    public bool MessageSounds { get; set; }
    public bool ShowFullScreenNotif { get; set; }
    /// <summary>
    /// Each device selection starts as its own new MediaDeviceInfo, so these are non-null until
    /// something assigns null.
    /// </summary>
    public MediaDeviceInfo HeadsetPlayoutSelection { get; set; } = new MediaDeviceInfo();
    public MediaDeviceInfo HeadsetRecordSelection { get; set; } = new MediaDeviceInfo();
    public MediaDeviceInfo SpeakerPlayoutSelection { get;  set; } = new MediaDeviceInfo();
    public MediaDeviceInfo SpeakerRecordSelection { get; set; } = new MediaDeviceInfo();
    public MediaDeviceInfo CameraDeviceSelection { get; set; } = new MediaDeviceInfo();
    public MediaDeviceInfo OnRingPlayoutSelection { get; set; } = new MediaDeviceInfo();
    public bool EchoCancellation { get; set; } = true;
    public string videoQuality { get; set; } = "Low";
    public string incomingCallsMode { get; set; } = "";
    public string TelecomMode { get; set; } = "";
    public string nonVoIPdeviceToken { get; set; } = "";
    public string resolvedpush { get; set; } = "";
    public string resolvedpuship { get; set; } = "";
    public string defaultpush = "";
    public string nameserver1 { get; set; } = "";
    public string nameserver2 { get; set; } = "";
    /// <summary>
    /// Non-generic list, so entries come back as object and need a cast; the constructor replaces
    /// this instance with another empty one.
    /// </summary>
    public ArrayList pushservers = new ArrayList ();
    public string language { get; set; } = "";
    
    /// <summary>
    /// Backing store for ShortcutKeys. The constructor swaps it for a fresh collection through the
    /// setter, which fires PropertyChanged before any handler can be attached.
    /// </summary>
    private ICollection<ShortcutKey> _shortcutKeys = new ObservableCollection<ShortcutKey> ();
    public Preferences ()
    {
        ShortcutKeys = new ObservableCollection<ShortcutKey> ();

        verifytls = true;
        siplog = false;
        contactImage = false;
        
        playRingtone = true;
        videoQuality = "Low";
        incomingCallsMode = "Push";
        nonVoIPdeviceToken = "";
        resolvedpush = "";
        pushservers = new ArrayList ();
        customdns = false;
        nameserver1 = "";
        nameserver2 = "";
        autoStart = true;
        TelecomMode = "Default";
        singletouch = false;
        lowbitrate = true;
        language = "English";
        enableGlobalVideo = false;
        enableGlobalSMS = true;
        licensed = true;
        enableIPV6 = false;
        verifytls = true;
        EnterSendMessage = false;
        EnterNewLine = true;
        IncomingCallsAlerts = true;
        MessageAlerts = true;
        CallWaitingSounds = true;
        IncomingCallSounds = true;
        MessageSounds = true;
    }

    public Preferences (IStringResource stringResource) : this()
    {
        // For a plain Preferences the chained constructor has just installed an empty collection,
        // so this branch runs and the defaults are added. A null stringResource then fails with
        // NullReferenceException on the first GetString.
        if (ShortcutKeys.Count == 0)
        {
            // Each shortcut gets its internal name, localised text and a key letter. The resource
            // keys differ from the internal names for Decline, EndCall and MuteOrUnmute.
            ShortcutKeys.Add (new ShortcutKey (false, "AnswerCall", stringResource.GetString ("AnswerCall"), true, false, true, false, "A"));
            ShortcutKeys.Add (new ShortcutKey (false, "DeclineCall", stringResource.GetString ("Decline"), true, false, true, false, "D"));
            ShortcutKeys.Add (new ShortcutKey (false, "EndCallOp", stringResource.GetString ("EndCall"), true, false, true, false, "E"));
            ShortcutKeys.Add (new ShortcutKey (false, "MuteUnmute", stringResource.GetString ("MuteOrUnmute"), true, false, true, false, "M"));
            ShortcutKeys.Add (new ShortcutKey (false, "MuteSpeaker", stringResource.GetString ("MuteSpeaker"), true, false, true, false, "S"));
            ShortcutKeys.Add (new ShortcutKey (false, "LaunchAccounts", stringResource.GetString ("LaunchAccounts"), true, false, true, false, "L"));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Assigning a new collection raises PropertyChanged, but adding or removing items in place
    /// does not pass through this setter, so listeners must watch the collection itself.
    /// </summary>
    public virtual ICollection<ShortcutKey> ShortcutKeys
    {
        get
        {
            return _shortcutKeys;
        }
        set
        {
            _shortcutKeys = value;
            PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof(ShortcutKeys)));
        }
    }
}
