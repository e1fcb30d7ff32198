/*
 * Observable holder of message-waiting state: an availability flag, new and old message values
 * held as text, and a voicemail URI. Each setter raises PropertyChanged with its own property name
 * on every assignment, even when the value is unchanged.
 */
using System.ComponentModel;
namespace welvorix.core
{
    public class NotifyInfo : INotifyPropertyChanged
    {
        private bool _available;
        /// <summary>
        /// The message values are strings that start empty rather than as zero counts, so readers
        /// must allow for empty text.
        /// </summary>
        private string _new_messages = string.Empty;
        private string _old_messages = string.Empty;
        private string _voicemail_uri = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool available 
        {
            get => _available;
            set 
            {
                _available = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(available)));
            }
        }

        public string new_messages 
        {
            get => _new_messages;
            set 
            {
                _new_messages = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(new_messages)));
            }
        }

        public string old_messages 
        {
            get => _old_messages;
            set 
            {
                _old_messages = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(old_messages)));
            }
        }

        public string voicemail_uri 
        {
            get => _voicemail_uri;
            set 
            {
                _voicemail_uri = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(voicemail_uri)));
            }
        }

        /// <summary>
        /// Assigning false raises PropertyChanged before any subscriber exists, and the field is
        /// already false by default.
        /// </summary>
        public NotifyInfo()
        {
            available = false;
        }
    }
}
