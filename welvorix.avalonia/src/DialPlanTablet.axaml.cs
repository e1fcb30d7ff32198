/*
 * Declares an Avalonia user control that only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using welvorix.services;

namespace welvorix.avalonia;

public partial class DialPlanTablet : UserControl
{
    public DialPlanTablet()
    {
        InitializeComponent();
    }
}
