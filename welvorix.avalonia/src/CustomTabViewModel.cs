/*
 * Shows a configured web page in a tab. Each navigation takes the first Config entry, sets the
 * title, and fills the URL template's {username}, {password} and {deviceId} placeholders with
 * URI-escaped values from the active SIP profile (or the first SIP account) and the device id.
 * Setting ResolvedUrl also updates ResolvedSource, which is null when the result is not an
 * absolute URI.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class CustomTabViewModel : ViewModelBase
{
    private readonly ISettingsService _settingsService;
    private readonly IDeviceId _deviceId;
    private readonly ILogger<CustomTabViewModel> _log;

    private Config? _config;
    private bool _isWebViewAvailable;
    private string _title = string.Empty;
    private string _resolvedUrl = string.Empty;
    private Uri? _resolvedSource;

    public Config? Config
    {
        get => _config;
        set => SetProperty(ref _config, value);
    }

    public bool IsWebViewAvailable
    {
        get => _isWebViewAvailable;
        set => SetProperty(ref _isWebViewAvailable, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string ResolvedUrl
    {
        get => _resolvedUrl;
        set
        {
            // Only a changed URL updates the source; e.g. an empty template resolves to "",
            // TryCreate fails and ResolvedSource becomes null.
            if (SetProperty(ref _resolvedUrl, value))
                ResolvedSource = Uri.TryCreate(value, UriKind.Absolute, out var uri) ? uri : null;
        }
    }

    public Uri? ResolvedSource
    {
        get => _resolvedSource;
        private set => SetProperty(ref _resolvedSource, value);
    }

    public CustomTabViewModel(
        ISettingsService settingsService,
        IDeviceId deviceId,
        ILogger<CustomTabViewModel> log)
    {
        _settingsService = settingsService;
        _deviceId = deviceId;
        _log = log;
        // Starts true, and nothing in this class changes it afterwards.
        IsWebViewAvailable = true;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Only the first Config entry is used; an empty list gives null, leaving an empty title
        // and URL.
        Config = _settingsService.Config.FirstOrDefault();

        Title = string.IsNullOrWhiteSpace(Config?.CustomTabTitle) ? string.Empty : Config!.CustomTabTitle!;

        var template = Config?.CustomTabUrl ?? string.Empty;
        ResolvedUrl = SubstitutePlaceholders(template);

        // Logs the template rather than the filled URL.
        _log.LogInformation("CustomTab navigating: title={Title} urlTemplate={Url}", Title, template);
    }

    private string SubstitutePlaceholders(string template)
    {
        if (string.IsNullOrWhiteSpace(template))
            return string.Empty;

        // Falls back to the first SIP account when there is no active profile; with neither, all
        // credential values are empty.
        var profile = _settingsService.ActiveProfile()
                      ?? _settingsService.SIPAccounts?.FirstOrDefault();

        var username = profile?.Username ?? string.Empty;
        var password = profile?.Password ?? string.Empty;
        var deviceId = _deviceId.GetUniqueDeviceId ?? string.Empty;

        // Each placeholder is replaced wherever it occurs (case-sensitive) with an escaped value,
        // e.g. username "a b" becomes "a%20b"; any other braces in the template are left as they
        // are.
        return template
            .Replace("{username}", Uri.EscapeDataString(username))
            .Replace("{password}", Uri.EscapeDataString(password))
            .Replace("{deviceId}", Uri.EscapeDataString(deviceId));
    }
}
