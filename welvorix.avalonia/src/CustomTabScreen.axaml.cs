/*
 * Embeds a browser view in a user control and lets the user open its page externally. The embedded
 * view and the click handler both read ResolvedSource from the data context, the view through a
 * one-way binding and the handler by casting to CustomTabViewModel.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using System.Diagnostics.CodeAnalysis;

namespace welvorix.avalonia;

public partial class CustomTabScreen : UserControl
{
    public CustomTabScreen()
    {
        InitializeComponent();
        // Must run after InitializeComponent, since the slot lookup needs the loaded markup.
        AttachWebView();
    }

    // Host the browser view in the content slot. On iOS the cross-platform
    // host (backed by the registered ICustomTabWebViewImpl) is used;
    // elsewhere Avalonia's NativeWebView.
    private void AttachWebView()
    {
        // Without a WebViewSlot element, no view is attached.
        if (this.FindControl<ContentControl>("WebViewSlot") is not { } slot)
        {
            return;
        }
        Control webView;
        if (OperatingSystem.IsIOS())
        {
            var cross = new CustomTabWebViewHost();
            cross.Bind(CustomTabWebViewHost.SourceProperty, new Avalonia.Data.Binding("ResolvedSource") { Mode = Avalonia.Data.BindingMode.OneWay });
            webView = cross;
        }
        else
        {
            var native = new NativeWebView();
            native.Bind(NativeWebView.SourceProperty, new Avalonia.Data.Binding("ResolvedSource") { Mode = Avalonia.Data.BindingMode.OneWay });
            webView = native;
        }
        slot.Content = webView;
    }

    private async void OpenInBrowserButton_Click(object? sender, RoutedEventArgs e)
    {
        // Does nothing unless a view model with a resolved address is present.
        if (DataContext is not CustomTabViewModel vm || vm.ResolvedSource is not { } uri)
        {
            return;
        }

        if (TopLevel.GetTopLevel(this)?.Launcher is not { } launcher)
        {
            return;
        }

        try
        {
            await launcher.LaunchUriAsync(uri);
        }
        catch
        {
            // launch failures are ignored
        }
    }
}
