/*
 * Code-behind that forwards two combo box selection changes to commands on its InfoBarViewModel
 * data context: the selected account, and a presence status read from the chosen item's string
 * Tag.
 */
namespace welvorix.avalonia;

using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using core;

public partial class InfoBar : UserControl
{
    /// <summary>
    /// Set while the presence command runs, so a selection change it causes is ignored instead of
    /// re-entering.
    /// </summary>
    private bool _presenceChanging;

    public InfoBar()
    {
        InitializeComponent();
    }

    private void SelectingItemsControl_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var cb = (ComboBox)sender!;
        var vm = (InfoBarViewModel?)DataContext;
        var account = (AccountInfo?)cb.SelectedItem;
        // Changes raised while the view model is refreshing are ignored; a null selected account
        // is still passed on.
        if (vm == null || vm.Refreshing)
            return;

        vm.ActiveAccountChangedCommand?.Execute(account);
        vm.Refreshing = false;
    }

    private void PresenceComboBox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_presenceChanging) return;

        if (sender is ComboBox cb &&
            cb.SelectedItem is ComboBoxItem item &&
            item.Tag is string statusString)
        {
            _presenceChanging = true;
            if (DataContext is InfoBarViewModel vm)
                vm.SetPresenceStatusCommand?.Execute(statusString);
            _presenceChanging = false;
        }
    }
}
