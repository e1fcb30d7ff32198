/*
 * Tracks a missed-call count and the remote user it belongs to, raising PropertyChanged with the
 * property's own name on each set so bound views update. The constructor sets numcalls to 0
 * through the property, which raises the event too, though no handler can be attached yet.
 */
using System.ComponentModel;

namespace WelvoRix.Core
{
    public class MissedCallInfo : INotifyPropertyChanged
    {
        private int _numcalls;
        private string _remoteuser;

        public event PropertyChangedEventHandler PropertyChanged;
        public int numcalls
        {
            get
            {
                return _numcalls;
            }
            set
            {
                _numcalls = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("numcalls"));
            }
        }

        public string remoteuser
        {
            get
            {
                return _remoteuser;
            }
            set
            {
                _remoteuser = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("remoteuser"));
            }

        }
        public MissedCallInfo()
        {
            numcalls = 0;
        }
    }
}
