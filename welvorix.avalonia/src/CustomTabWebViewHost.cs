using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;

namespace welvorix.avalonia;

/// <summary>
/// Native-control host for the custom tab's browser view.
///
/// Bridges to a registered <see cref="ICustomTabWebViewImpl"/>; when none is
/// registered it falls back to the base platform-handle behavior.
/// </summary>
public class CustomTabWebViewHost : NativeControlHost
{
    /// <summary>
    /// Read when the native control is created and on every Source change, so register it before
    /// the host is attached.
    /// </summary>
    public static ICustomTabWebViewImpl? Implementation { get; set; }

    public static readonly StyledProperty<Uri?> SourceProperty =
        AvaloniaProperty.Register<CustomTabWebViewHost, Uri?>(nameof(Source));

    private IPlatformHandle? _handle;

    public Uri? Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    static CustomTabWebViewHost()
    {
        SourceProperty.Changed.AddClassHandler<CustomTabWebViewHost>((h, e) => h.OnSourceChanged(e.NewValue as Uri));
    }

    protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
    {
        // Use the cross-platform implementation if registered; otherwise fall
        // through to Avalonia's platform handling
        if (Implementation is { } impl)
        {
            // The default factory lets an implementation wrap or reuse the platform control
            // instead of building its own.
            _handle = impl.CreateControl(parent, () => base.CreateNativeControlCore(parent));
            var source = Source;
            if (source is not null)
            {
                // Source may have been set before the control existed, so the initial page is
                // loaded here.
                impl.Navigate(_handle, source);
            }
            return _handle;
        }

        _handle = base.CreateNativeControlCore(parent);
        return _handle;
    }

    protected override void DestroyNativeControlCore(IPlatformHandle control)
    {
        // Cleared so later Source changes do not navigate a destroyed control.
        _handle = null;
        base.DestroyNativeControlCore(control);
    }

    private void OnSourceChanged(Uri? source)
    {
        // Changes before the control exists are skipped; creation picks up the current Source.
        if (source is not null && _handle is not null)
        {
            Implementation?.Navigate(_handle, source);
        }
    }
}
