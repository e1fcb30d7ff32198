/*
 * Avalonia user control whose constructor just loads its paired AXAML layout through
 * InitializeComponent.
 */
using Avalonia.Controls;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia;

public partial class BluetoothPermission : UserControl
{
    public BluetoothPermission()
    {
        InitializeComponent();
    }
}
