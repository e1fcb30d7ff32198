using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace welvorix.avalonia;

public class DeleteRecent : UserControl {
    public DeleteRecent() {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading the markup, leaving the control empty.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml) {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load((object)this);
        }
    }
}
