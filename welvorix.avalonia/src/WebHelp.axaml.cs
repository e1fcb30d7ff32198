using Avalonia.Controls;
using Avalonia.Interactivity;

namespace welvorix.avalonia;

/// <summary>
/// "Learn" tab: a back bar plus a web view filling the rest.
/// The web view is platform-specific and built per-OS.
/// </summary>
public partial class WebHelp : UserControl
{
    public WebHelp()
    {
        InitializeComponent();
        var slot = this.FindControl<ContentControl>("WebViewSlot");
        if(slot == null)
            return;

        Control webContent;
        if(OperatingSystem.IsIOS()) {
            var host = new CustomTabWebViewHost();
            // The path is resolved at runtime against the inherited DataContext, so renaming
            // WeblinkSource breaks this without a build error.
            host.Bind(CustomTabWebViewHost.SourceProperty, new Avalonia.Data.Binding("WeblinkSource") { Mode = Avalonia.Data.BindingMode.OneWay });
            webContent = host;
        } else {
            // Android / Windows / Linux / macOS: native web views, source-bound.
            var native = new global::Avalonia.Controls.NativeWebView();
            native.Bind(NativeWebView.SourceProperty, new Avalonia.Data.Binding("WeblinkSource") { Mode = Avalonia.Data.BindingMode.OneWay });
            webContent = native;
        }

        slot.Content = webContent;
    }
    private async void OpenInBrowserButton_Click(object sender, RoutedEventArgs e)
    {
        // Leaves when the DataContext is another type or WeblinkSource is null.
        if(this.DataContext is not WebHelpViewModel { WeblinkSource: { } weblink })
            return;

        // Null while the control is not attached.
        var storage = TopLevel.GetTopLevel(this)?.Launcher;
        if(storage == null)
            return;
        // The handler is async void, so an exception here would reach the UI dispatcher; any
        // launch failure is swallowed instead.
        try {
            await storage.LaunchUriAsync(weblink);
        } catch {
            // no handler / launch refused — safe to ignore on this view
        }
    }
}
