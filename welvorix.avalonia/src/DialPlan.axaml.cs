/*
 * Avalonia user control whose constructor only loads its paired XAML layout.
 */
using welvorix.services;
using Avalonia.Controls;

namespace welvorix.avalonia;

public partial class DialPlan : UserControl
{
    public DialPlan()
    {
        InitializeComponent();
    }
}
