/*
 * Forwards combo box selection changes to commands on the view model; DataContext must already be
 * a PreferencesScreenViewModel, or the cast throws.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;


namespace welvorix.avalonia;

public partial class PreferencesScreen : UserControl
{
    public PreferencesScreen()
    {
        InitializeComponent();
    }

    private void Languages_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            // A null or non-LanguageString selection is ignored; only the language's Name string
            // reaches the command.
            if (comboBox.SelectedValue is core.LanguageString selectedItem)
            {
                ((PreferencesScreenViewModel)DataContext!).LanguageChangedCommand.Execute(selectedItem.Name);
            }
        }
    }
    
    private void VideoQuality_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            // Unlike the language handler, this passes the whole VideoQuality value.
            if (comboBox.SelectedValue is core.VideoQuality selectedItem)
            {
                ((PreferencesScreenViewModel)DataContext!).VideoQualityCommand.Execute(selectedItem);
            }
        }
    }
}
