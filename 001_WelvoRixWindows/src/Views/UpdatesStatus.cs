using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// View of the "UpdatesStatus" dialog (UpdatesStatusViewModel); its content comes from the view model.
    /// </summary>
    public class UpdatesStatus : UserControl
    {
        public UpdatesStatus()
        {
            SetBinding(ContentProperty, "Title");
        }
    }
}
