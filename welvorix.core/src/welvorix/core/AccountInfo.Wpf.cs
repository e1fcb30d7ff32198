/*
 * Holds one account's profile id, name, registration display state and voicemail notification info
 * for a WPF view. Each of those four setters stores the value and then raises PropertyChanged with
 * the property's name, even when the value is unchanged, so bound controls always refresh.
 */
using System.ComponentModel;
using WelvoRix.Core;

namespace WelvoRix.Core;
public class AccountInfo : INotifyPropertyChanged
{
    private int _profileId;
    private string _accountName;
    private RegistrationDisplayState _state;
    private NotifyInfo _voicemail_info;

    public int profileId
    {
        get => _profileId;
        set
        {
            _profileId = value;
            PropertyChanged?.Invoke(this, new(nameof(profileId)));
        }
    }

    public string accountName { 
        get => _accountName;
        set
        {
            _accountName = value;
            PropertyChanged?.Invoke(this, new(nameof(accountName)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public RegistrationDisplayState state {
        get => _state;
        set
        {
            _state = value;
            PropertyChanged?.Invoke(this, new(nameof(state)));
        }
    }
    public NotifyInfo voicemail_info {
        get => _voicemail_info;
        set
        {
            _voicemail_info = value;
            PropertyChanged?.Invoke(this, new(nameof(voicemail_info)));
        }
    }
    /// <summary>
    /// regerror is a plain auto-property and raises no change notification, so a binding on it will
    /// not update after assignment.
    /// </summary>
    public SipError regerror { get; set; }
}
