/*
 * Builds the drawer control by having its constructor load the paired markup into this instance.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia
{
    public partial class DrawerView : UserControl
    {
        public DrawerView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
