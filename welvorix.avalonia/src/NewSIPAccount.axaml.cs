/*
 * Avalonia user control whose content is built from its paired XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia
{
    public partial class NewSIPAccount : UserControl
    {
        public NewSIPAccount()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the matching XAML markup into this instance.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
