/*
 * A user control whose constructor only loads the layout declared in its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using welvorix.avalonia.Resources.Languages;
using Material.Icons;

namespace welvorix.avalonia;

public partial class LoginScreenTablet : UserControl
{
    public LoginScreenTablet()
    {
        // Must run before any code touches controls named in the XAML, because they are created
        // here.
        InitializeComponent();
    }
}
