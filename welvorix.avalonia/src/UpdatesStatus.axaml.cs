/*
 * Avalonia user control code-behind; the constructor only builds the control from its XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class UpdatesStatus : UserControl
{
    public UpdatesStatus() { InitializeComponent(); }
}
