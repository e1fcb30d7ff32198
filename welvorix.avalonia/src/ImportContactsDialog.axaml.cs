/*
 * Avalonia user control whose constructor only calls InitializeComponent to set up its content.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia
{
    public partial class ImportContacts : UserControl
    {
        public ImportContacts()
        {
            this.InitializeComponent();
        }
    }
}
