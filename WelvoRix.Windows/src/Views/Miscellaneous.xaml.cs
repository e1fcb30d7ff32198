using System;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for Miscellaneous.xaml
    /// </summary>
    public partial class Miscellaneous : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the tree declared in Miscellaneous.xaml; named elements stay
        /// null until it has run.
        /// </summary>
        public Miscellaneous()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The toggle is bound to StartupEnabled: checking it puts the program in the start-up folder,
        /// unchecking takes it out. A closing dialog clears the DataContext, which unchecks the
        /// toggle; that is passed over.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.PreferencesScreenViewModel vm)
            {
                vm.RunOnStartUpCommand.Execute();
            }
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DataContext is ViewModels.PreferencesScreenViewModel vm)
            {
                vm.UndoRunOnStartUpCommand.Execute();
            }
        }

        /// <summary>
        /// The chosen name is bound to UserPreferences.language, which the main window reads to set
        /// the culture. The selection the binding makes before the page is shown, and the one
        /// cleared when the dialog closes, run nothing.
        /// </summary>
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded && DataContext is ViewModels.PreferencesScreenViewModel vm)
            {
                vm.LanguageChangedCommand.Execute();
            }
        }

        private void SaveAccount_Click(object sender, EventArgs e)
        {

        }

        private void CancelAccount_Click(object sender, EventArgs e)
        {

        }
    }
}
