using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using welvorix.implementation;

namespace welvorix.avalonia;

public partial class MessageDetail : UserControl
{
    // The message list; MessageDetail.axaml names none, so scrolling to the newest message is skipped.
    private ListBox? DetailListBox;

    /// <summary>
    /// Loads the XAML markup; without this call the labels and their bindings never appear.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public void DataContextChangedEvent(object? sender, EventArgs e)
    {
    }
}
