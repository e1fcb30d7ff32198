namespace WelvoRix.Windows.Views {
    /// <summary>
    /// Interaction logic for Menu.xaml
    /// </summary>
    public partial class Menu {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public Menu () {
            InitializeComponent();

        }

    }

}
