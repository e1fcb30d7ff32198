/*
 * Code-behind for a user control whose content comes from markup.
 */
using Avalonia.Controls;

namespace welvorix.avalonia;
// welvorix.avalonia/Views/DTMFGridTablet.axaml
public partial class DTMFGridTablet: UserControl
{
    public DTMFGridTablet()
    {
        // Builds the markup's controls; named children exist only after this call.
        InitializeComponent();
    }
}
