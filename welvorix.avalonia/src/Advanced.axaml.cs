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
        // No Advanced.axaml exists (the page is mobile only; the desktop shows AdvancedTablet): the
        // constructor in Advanced.Resources.cs has nothing to load.
        private void InitializeComponent()
        {
        }
    }
}
