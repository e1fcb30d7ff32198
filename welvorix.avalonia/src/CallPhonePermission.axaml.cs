/*
 * Avalonia user control whose content comes from its paired XAML markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia
{
    public partial class CallPhonePermission : UserControl
    {
        public CallPhonePermission()
        {
            // Loads the XAML-defined child controls; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
