/*
 * Sizes the contact editing dialog to 600 by 620 on load and relays combo box choices, sending the
 * primary number choice to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for EditContact.xaml
    /// </summary>
    public partial class EditContact : UserControl
    {

        public EditContact()
        {
            InitializeComponent();
            this.Loaded += DialogWindow_Loaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var parent = Window.GetWindow(this);
            parent.Height = 620;
            parent.Width = 600;
        }

        private void Group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // Every group selection snaps back to the first entry; the change this raises lands on
            // index 0 again, which raises no further event, so it stops.
            comboBox.SelectedIndex = 0;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The number chosen is bound to SelectedPrimaryDetail; the command makes it the primary one.
            (DataContext as EditContactViewModel)?.PrimaryDetailChangedCommand.Execute();
        }
    }
}
