/*
 * Avalonia user control whose constructor loads its layout from paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia
{
    public partial class XmppDetailTablet : UserControl
    {
        public XmppDetailTablet()
        {
            InitializeComponent();
        }
    }
}
