/*
 * Counts missed calls from one remote user and raises PropertyChanged with the property's own name
 * on every assignment to either value.
 */
using System.ComponentModel;
namespace welvorix.core
{
    public class MissedCallInfo : INotifyPropertyChanged
    {
        private int _numcalls;
        private string _remoteuser = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public int numcalls 
        {
            get => _numcalls;
            set 
            {
                _numcalls = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(numcalls)));
            }
        }

        public string remoteuser 
        {
            get => _remoteuser;
            set 
            {
                _remoteuser = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(remoteuser)));
            }
        }
        
        /// <summary>
        /// Setting numcalls through the property raises PropertyChanged, though no handler can be
        /// attached yet and the value is already 0.
        /// </summary>
        public MissedCallInfo()
        {
            numcalls = 0;
        }
    }
}
