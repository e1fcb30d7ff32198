using Avalonia.Controls;

namespace welvorix.avalonia
{
    /// <summary>
    /// The vertical tab strip of the desktop MainView; each tab shows its screen in the
    /// MasterDetailView region through MainViewModel.NavigateCommand.
    /// </summary>
    public partial class FlyoutTabs : UserControl
    {
        public FlyoutTabs()
        {
            InitializeComponent();
        }
    }
}
