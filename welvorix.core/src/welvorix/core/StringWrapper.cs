/*
 * Wraps a string in an object that raises PropertyChanged for Content, so a bound view updates
 * when the text is replaced. The implicit conversion lets a plain string be used where a
 * StringWrapper is expected and builds a new wrapper each time.
 */
using System.ComponentModel;

namespace welvorix.core
{
    public class StringWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
               

        private string _content = string.Empty;
               
           
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Content)));
            }
        }


        public StringWrapper(string content)
        {
            Content = content;
        }
        public static implicit operator StringWrapper(string content)
        {
            return new StringWrapper(content);
        }
    }
}
