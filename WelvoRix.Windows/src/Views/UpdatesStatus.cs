using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// View of the "UpdatesStatus" dialog (UpdatesStatusViewModel): the result text of the update
    /// check; its window shows the title.
    /// </summary>
    public class UpdatesStatus : UserControl
    {
        public UpdatesStatus()
        {
            SetBinding(ContentProperty, "ErrorMessageText");
        }
    }
}
