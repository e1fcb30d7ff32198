/*
 * Holds one account's display data for binding: profile id, name, registration state, voicemail
 * info and last registration error. Each of the four notifying setters stores its value and then
 * raises PropertyChanged with that property's name, even when the new value equals the old one;
 * regerror is a plain auto-property whose changes raise nothing.
 */
using System.ComponentModel;





namespace welvorix.core
{
    public class AccountInfo : INotifyPropertyChanged
    {
        public int profileId
        {
            get => _profileId;
            set
            {
                _profileId = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(profileId)));
            }
        }

        public string accountName { get => _accountName;
            set
            {
                _accountName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(accountName)));
            } 
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        public RegistrationDisplayState state
        {
            get => _state;
            set
            {
                _state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(state)));
            }
        }

        public NotifyInfo? voicemail_info
        {
            get => _voicemail_info;
            set
            {
                _voicemail_info = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(voicemail_info)));
            }
        }
        /// <summary>
        /// Assigning this raises no PropertyChanged, so listeners that rely on the event are not
        /// told that it changed.
        /// </summary>
        public SipError? regerror { get; set; } = null!;


        private int _profileId;

        private string _accountName = string.Empty;

        private RegistrationDisplayState _state;

        private NotifyInfo _voicemail_info;

    }
}
