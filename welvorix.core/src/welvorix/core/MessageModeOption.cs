/*
 * A selectable label-and-mode option. Only IsSelected raises PropertyChanged, so changing Label or
 * Mode after binding does not notify listeners.
 */
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Controls.Shapes;
namespace welvorix.core
{
    public class MessageModeOption : INotifyPropertyChanged
    {
        private bool _isSelected;

        public string Label { get; set; }
        public MessageMode Mode { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            // Raises the event on every assignment, even when the new value equals the old one.
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MessageModeOption(string label, MessageMode mode)
        {
            Label = label;
            Mode = mode;
        }
    }
}
