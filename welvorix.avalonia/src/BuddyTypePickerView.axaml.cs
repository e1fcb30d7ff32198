/*
 * Code-behind for an Avalonia user control built from XAML.
 */
using Avalonia.Controls;

namespace welvorix.avalonia
{
    public partial class BuddyTypePickerView : UserControl
    {
        public BuddyTypePickerView()
        {
            // Builds the control tree from the paired XAML markup.
            InitializeComponent();
        }
    }
}
