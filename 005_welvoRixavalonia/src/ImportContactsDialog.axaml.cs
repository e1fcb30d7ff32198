using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using welvorix.avalonia.ViewModels;

namespace welvorix.avalonia
{
    public class ImportContacts : UserControl
    {
        public ImportContacts()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Loading needs this type to match the markup's x:Class name.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
