/*
 * Code-behind for a user control whose layout comes entirely from its markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia
{
    public partial class SIPDetailTablet : UserControl
    {
        public SIPDetailTablet()
        {
            InitializeComponent();
        }
    }
}
