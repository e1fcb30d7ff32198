/*
 * Avalonia user control whose visual content comes from paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia
{
    public partial class MicPermission : UserControl
    {
        public MicPermission()
        {
            // Loads the XAML layout; named children exist only after this call.
            InitializeComponent();
        }
    }
}
