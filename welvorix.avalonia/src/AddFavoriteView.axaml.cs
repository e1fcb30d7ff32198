/*
 * Code-behind for a user control whose constructor loads its XAML-defined content.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
namespace welvorix.avalonia;
public partial class AddFavoriteView : global::Avalonia.Controls.UserControl
{
    public AddFavoriteView()
    {
        InitializeComponent(true);
    }
}
