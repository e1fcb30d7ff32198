namespace welvorix.avalonia
{
    public partial class IgnoreBatteryPermission : Avalonia.Controls.UserControl
    {
        public IgnoreBatteryPermission()
        {
            InitializeComponent(true);
        }
    }
}
