/*
 * Avalonia user control that builds its XAML-defined layout and attaches an empty handler to its
 * Loaded event.
 */
using Avalonia.Controls;
using System;

namespace welvorix.avalonia;

public partial class InCallScreenEmpty : UserControl
{
    public InCallScreenEmpty()
    {
        InitializeComponent();

        this.Loaded += InCallScreenEmpty_Loaded;
    }

    void InCallScreenEmpty_Loaded(object? sender, EventArgs e)
    {
    }
}
