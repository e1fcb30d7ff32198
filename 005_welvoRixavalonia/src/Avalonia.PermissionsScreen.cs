using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace welvorix.avalonia;
public class PermissionsScreen : global::Avalonia.Controls.UserControl
{
    /// <summary>
    /// Only the named dock panel and back button get fields here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
    internal global::Avalonia.Controls.DockPanel KeysDockLayout;
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
    internal global::Avalonia.Controls.Button KeysBackBtn;

    public PermissionsScreen()
    {
        InitializeComponent(true);
    }

    /// <summary>
    /// Loads the XAML before the name lookup so the scope exists; without a name scope,
    /// KeysDockLayout and KeysBackBtn stay null.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.2.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var __nameScopeRet = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        KeysDockLayout = __nameScopeRet != null ? global::Avalonia.Controls.NameScopeExtensions.Find<global::Avalonia.Controls.DockPanel>(__nameScopeRet,"KeysDockLayout") : default;
        KeysBackBtn = __nameScopeRet != null ? global::Avalonia.Controls.NameScopeExtensions.Find<global::Avalonia.Controls.Button>(__nameScopeRet,"KeysBackBtn") : default;
    }
}
