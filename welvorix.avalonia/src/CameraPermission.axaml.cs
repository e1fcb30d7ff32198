/*
 * User control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace welvorix.avalonia;

public partial class CameraPermission : UserControl
{
    public CameraPermission()
    {
        InitializeComponent();
    }
}
