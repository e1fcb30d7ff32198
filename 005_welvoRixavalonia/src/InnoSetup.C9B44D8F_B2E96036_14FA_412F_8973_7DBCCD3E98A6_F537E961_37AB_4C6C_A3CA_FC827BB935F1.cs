using Avalonia;
using Avalonia.Markup.Xaml;
namespace welvorix.avalonia;
/// <summary>
/// Code-behind for the favourite editor; the markup resolves its view model by naming convention,
/// so class and namespace must match.
/// </summary>
public class AddFavoriteView : global::Avalonia.Controls.UserControl
{
    public AddFavoriteView()
    {
        InitializeComponent(true);
    }

    /// <summary>
    /// Passing false skips loading the markup, leaving the control empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
