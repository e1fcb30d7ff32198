using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia
{
    /// <summary>
    /// A control that displays an error message with an OK button.
    /// </summary>
    public partial class DisplayError : UserControl
    {
        public DisplayError()
        {
            // Loads both layouts; the view model's IsMobile decides which one shows.
            InitializeComponent();
        }
    }
}
