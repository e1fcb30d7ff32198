/*
 * Code-behind for a shortcut-key list: selecting an item, clicking its key button or tapping its
 * row each resolve the bound ShortcutKey and pass it to the DataContext's EditShortcutKeyCommand.
 * Pointer enter and exit recolor item grids for hover feedback. The DataContext must be a
 * PreferencesScreenViewModel for these casts to succeed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using welvorix.core;

namespace welvorix.avalonia;

public partial class ShortcutKeys : UserControl
{
    public ShortcutKeys()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void SelectingItemsControl_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Only the first added item matters, and a cleared selection does nothing.
        if (e.AddedItems == null || e.AddedItems.Count == 0)
        {
            return;
        }

        var key = (ShortcutKey)e.AddedItems[0];
        ((PreferencesScreenViewModel)this.DataContext).EditShortcutKeyCommand.Execute(key);
    }

    private void Item_OnPointerEntered(object? sender, PointerEventArgs e)
    {
        ((Grid)sender).Background = Brushes.WhiteSmoke;
    }

    private void Item_OnPointerExited(object? sender, PointerEventArgs e)
    {
        ((Grid)sender).Background = Brushes.White;
    }

    private void KeyBtn_OnClick(object? sender, RoutedEventArgs e)
    {
        // The button inherits its row's ShortcutKey as its DataContext.
        var item = (ShortcutKey)((Button)e.Source).DataContext;
        ((PreferencesScreenViewModel)this.DataContext).EditShortcutKeyCommand.Execute(item);
    }

    private void Border_Tapped(object? sender, TappedEventArgs e)
    {
        var source = (Control)e.Source;
        // Walks up from the tapped element to the nearest StackPanel or CheckBox ancestor.
        while (source is not StackPanel && source is not CheckBox)
        {
            source = (Control)source.Parent!;
        }

        // Taps inside a CheckBox are left to it, so toggling never opens the editor.
        if (((StyledElement)source).DataContext is ShortcutKey && source is not CheckBox)
        {
            var item = (ShortcutKey)source.DataContext;
            ((PreferencesScreenViewModel)this.DataContext).EditShortcutKeyCommand.Execute(item);
        }
    }
}
