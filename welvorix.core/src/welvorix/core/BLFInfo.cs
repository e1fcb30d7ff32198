using Prism.Events;
using System.ComponentModel;

namespace welvorix.core
{
    /// <summary>
    /// Holds BLF subscription data and fires PropertyChanged only when State is set.
    /// </summary>
    public class BLFInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Only State raises this event; the other members change silently.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private BLFState _state;

        public int Id { get; set; }
        public int PersonModelId { get; set; }
        public PersonModel BLFPersonModel { get; set; }

        /// <summary>Raised whenever the state is set to update UI.</summary>
        public BLFState State
        {
            get => _state;
            set
            {
                // Notifies on every set, even with an unchanged value, so repeating a state still
                // refreshes bindings.
                _state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
            }
        }

        // BLF-specific fields (no PropertyChanged needed — set once at subscription)
        public string Entity { get; set; }
        /// <summary>
        /// Set once at subscription and never notified, so later changes do not reach bound views.
        /// </summary>
        public string Remote { get; set; }
        public string Local { get; set; }
        public string Domain { get; set; }
        public string From { get; set; }
        public string Error { get; set; }
    }
}
