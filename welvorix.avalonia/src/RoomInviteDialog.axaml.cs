/*
 * Backs a user control whose visual tree is built from its matching XAML markup at construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class RoomInviteDialog : UserControl
{
    public RoomInviteDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Populates this control from its XAML, so content exists only after this call.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
