/*
 * Holds the live display and control state of one call as a mutable set of public fields, plus a
 * few properties that raise PropertyChanged so a bound view refreshes when they change. Only
 * state, stateString, calledPartyString, inCallTimeString, recordTimeString, contactId and
 * triggerEvent notify. Every other field, and the HoldState and MuteState auto-properties, change
 * silently, so a binding on them only shows a new value when something else makes the view
 * re-read. The constructor gives most text fields empty strings and creates an empty callId list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelvoRix.Core;

public class CallDisplayInfo : System.ComponentModel.INotifyPropertyChanged
{
    private CallDisplayState _state;
    /// <summary>
    /// Starts as an empty list from the constructor, so it is never null on a fresh instance.
    /// </summary>
    public List<int> callId;
    public string dialledNumber;
    private string _stateString;
    private string _calledPartyString;
    private string _inCallTimeString;
    private string _recordTimeString;
    public string username;
    public string sipAddress;
    public string accountName { get; set; }
    public string statusText;
    public string phonelabel;
    public DateTime startDate;
    public DateTime endDate;
    private Guid _contactId;
    public CallType callDirection;
    public int count;
    public int seconds;
    public int minutes;
    public int hours;
    public int code;
    public bool establishedState;
    public bool dtmfState;
    public int profileId;
    public int pushOrigProfId;
    public bool useThisProfile;
    public string endCallState;
    public string remoteUser;
    public string remoteDomain;
    public string callIdTag;
    public bool pushCall;
    public bool nonZeroCallDuration;
    public bool videoopen;
    public bool buttonsopen;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Each notifying setter raises PropertyChanged on every assignment, even when the new value
    /// equals the old one, unlike the equality-checked setters in Config.
    /// </summary>
    public CallDisplayState state
    {
        get => _state;
        set
        {
            _state = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(state)));
        }
    }
    
    public string stateString
    {
        get => _stateString;
        set
        {
            _stateString = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(stateString)));
        }
    }
    
    public string calledPartyString
    {
        get => _calledPartyString;
        set
        {
            _calledPartyString = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(calledPartyString)));
        }
    }
    
    public string inCallTimeString
    {
        get => _inCallTimeString;
        set
        {
            _inCallTimeString = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(inCallTimeString)));
        }
    }
    
    public string recordTimeString
    {
        get => _recordTimeString;
        set
        {
            _recordTimeString = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(recordTimeString)));
        }
    }

    public Guid contactId
    {
        get => _contactId;
        set
        {
            _contactId = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(contactId)));
        }
    }
    
    /// <summary>
    /// Auto-property, so assigning it raises no notification; the same holds for MuteState.
    /// </summary>
    public bool HoldState { get; set; }
    
    public bool MuteState { get; set; }

    private bool _triggerEvent;
    /// <summary>
    /// The setter notifies unconditionally, so assigning the current value again still raises
    /// PropertyChanged for triggerEvent and signals listeners without altering any other field.
    /// </summary>
    public bool triggerEvent
    {
        get => _triggerEvent;
        set
        {
            _triggerEvent = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(triggerEvent)));
        }
    }

    public string codecName;
    public bool mp3File;
    public bool recordBtnActive;
    public int recordCount;
    public int recordSeconds;
    public int recordMinutes;
    public int recordHours;
    public bool recording;
    public string mp3FileName;
    public bool forwarded;
    public string forwardNumber;
    public int referrerCallId;
    public string codecDisplayrecv;
    public string codecDisplaysend;
    public int recvrate;
    public int sendrate;
    public bool autoSpeaker;
    public bool videoEnabled;
    public bool offerVideo;
    public bool videoActive;
    public bool sendingVideo;
    public bool remoteringing;
    
    /// <summary>
    /// Typed as object, so any code that reads it must cast it to the concrete type it expects.
    /// </summary>
    public object Connection;
    
    public CallBaseTimer incallTimer;
    public CallBaseTimer recordTimer;
    
    
    public CallDisplayInfo()
    {
        dialledNumber = "";
        // These three go through the property setters and so raise PropertyChanged. At
        // construction no handler can be attached yet, so the null-conditional invoke does
        // nothing.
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
        callId = new();
    }
}
