/*
 * Holds message-waiting state for binding: an availability flag, new and old message counts kept
 * as strings, and a voicemail URI. Each setter stores the value and raises PropertyChanged named
 * after the property, even when the value is unchanged. The constructor sets available to false
 * through the property; the three strings start null.
 */
using System.ComponentModel;

namespace WelvoRix.Core
{
    public class NotifyInfo : INotifyPropertyChanged
    {
        private bool _available;
        private string _new_messages;
        private string _old_messages;
        private string _voicemail_uri;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool available
        {
            get
            {
                return _available;
            }
            set
            {
                _available = value;
                // The ?. form reads the delegate once and skips the call when no handler is
                // attached, so a handler removed between check and call causes no null reference.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("available"));
            }
        }

        /// <summary>
        /// Counts are strings, so any numeric comparison needs parsing first.
        /// </summary>
        public string new_messages
        {
            get
            {
                return _new_messages;
            }
            set
            {
                _new_messages = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("new_messages"));
            }
        }
        public string old_messages
        {
            get
            {
                return _old_messages;
            }
            set
            {
                _old_messages = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("old_messages"));
            }
        }
        public string voicemail_uri
        {
            get
            {
                return _voicemail_uri;
            }
            set
            {
                _voicemail_uri = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("voicemail_uri"));
            }
        }

        public NotifyInfo()
        {
            available = false;
        }
    }
}
