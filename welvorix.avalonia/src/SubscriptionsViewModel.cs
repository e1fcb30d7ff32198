/*
 * Shows the subscription price, the billing period and the renewal date from a subscription
 * service, and lets the user restore an earlier purchase. The constructor subscribes to the
 * service's StateChanged event and applies the current state at once. Each later change is posted
 * to the UI thread and then copied into the bindable text properties. RestoreCommand is disabled
 * while Busy is set; RestoreAsync sets Busy around the service call and turns the outcome into
 * StatusText.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Threading;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;
using ViewModelBase = welvorix.avalonia.ViewModelBase;

namespace welvorix.avalonia;

public class SubscriptionsViewModel : ViewModelBase
{
    private readonly IRegionManager _regionManager;
    private readonly IStringResource _stringResource;
    private readonly IEventAggregator _ea;
    private readonly ISubscriptionService _subscription;

    public DelegateCommand NavigateBackToMasterCommand { get; }
    public DelegateCommand RestoreCommand { get; }

    private bool _busy;

    public bool Busy
    {
        get => _busy;
        set
        {
            // SetProperty returns true only when the value actually changes, so the command
            // re-checks !Busy only on a real transition.
            if (SetProperty(ref _busy, value))
                RestoreCommand.RaiseCanExecuteChanged();
        }
    }

    private string _statusText = string.Empty;
    private string _priceText = string.Empty;
    /// <summary>
    /// Shown until the service supplies a non-empty period label, and kept if the label is empty.
    /// </summary>
    private string _periodText = "/year";
    private string _expiryText = string.Empty;

    public string StatusText
    {
        get => _statusText;
        set => SetProperty(ref _statusText, value);
    }

    public string PriceText
    {
        get => _priceText;
        set => SetProperty(ref _priceText, value);
    }

    public string PeriodText
    {
        get => _periodText;
        set => SetProperty(ref _periodText, value);
    }

    public string ExpiryText
    {
        get => _expiryText;
        set => SetProperty(ref _expiryText, value);
    }

    public SubscriptionsViewModel(IRegionManager regionManager, IStringResource stringResource, IEventAggregator ea, ISubscriptionService subscription)
    {
        _ea = ea;
        _regionManager = regionManager;
        _stringResource = stringResource;
        _subscription = subscription;

        NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
        // DelegateCommand does not await the async lambda, so the !Busy condition is what disables
        // the command while a restore is running.
        RestoreCommand = new DelegateCommand(async () => await RestoreAsync(), () => !Busy);

        // The event is hooked first, and then the current state is applied directly, so values
        // present before any event still appear.
        _subscription.StateChanged += OnSubscriptionStateChanged;
        ApplyServiceState();
    }

    private async Task RestoreAsync()
    {
        Busy = true;
        try
        {
            var result = await _subscription.RestoreAsync();
            // Any result not listed here clears the status text.
            StatusText = result switch
            {
                SubscriptionPurchaseResult.Restored => "Subscription restored.",
                SubscriptionPurchaseResult.NoProduct => "No previous purchase found.",
                SubscriptionPurchaseResult.Failed => "Restore failed. Try again later.",
                _ => string.Empty
            };
        }
        finally
        {
            // Runs even when the restore throws, so the command is enabled again; the exception
            // still propagates out of RestoreAsync.
            Busy = false;
        }
    }

    /// <summary>
    /// Posting queues ApplyServiceState on Avalonia's UI thread, whichever thread raises
    /// StateChanged.
    /// </summary>
    private void OnSubscriptionStateChanged(object? sender, EventArgs e)
        => Dispatcher.UIThread.Post(ApplyServiceState);

    private void ApplyServiceState()
    {
        PriceText = _subscription.FormattedPrice ?? string.Empty;
        var period = _subscription.PeriodLabel;
        // A label such as "month" becomes "/month"; an empty or null label keeps the previous
        // period text.
        if (!string.IsNullOrEmpty(period))
            PeriodText = "/" + period;
        // The property pattern matches only a non-null expiry. The date is converted to local time
        // and formatted as a two-digit day, abbreviated month and four-digit year, using the
        // current culture.
        ExpiryText = _subscription.ExpiryDate is { } expires
            ? $"Renews on {expires.LocalDateTime:dd MMM yyyy}."
            : string.Empty;
    }

    private void NavigateBackToMaster()
    {
        var navigationParams = new NavigationParameters { { "viewtype", "SettingsScreen" } };
        _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", navigationParams);
    }
}
