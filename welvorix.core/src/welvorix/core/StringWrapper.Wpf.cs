/*
 * Wraps one string in an object whose Content can change in place and notify listeners; every set
 * raises PropertyChanged, even with an unchanged value.
 */
using System.ComponentModel;

namespace WelvoRix.Core
{
    public class StringWrapper : INotifyPropertyChanged
    {
        private string _content;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Content
        {
            get { return _content; }
            set { _content = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Content")); }
        }

        public StringWrapper(string content)
        {
            Content = content;
        }

        // Implicit conversion from string to StringWrapper
        public static implicit operator StringWrapper(string content)
        {
            return new StringWrapper(content);
        }
    }
}
