using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using welvorix.business;
using welvorix.core;

namespace welvorix.avalonia
{
    public partial class Advanced : UserControl
    {
        private static System.Action<object?>? bug;
        public Advanced()
        {
            // Loads the layout from Advanced.axaml; named controls stay unset until this call
            // runs.
            InitializeComponent();
        }
    }
}
