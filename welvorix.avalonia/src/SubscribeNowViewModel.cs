/*
 * Drives a subscription purchase screen. It copies the subscription service's price and period
 * into bindable text, runs purchase and restore through commands that are disabled while Busy, and
 * navigates away after a successful result. The constructor first subscribes to the service's
 * StateChanged, then applies the current state, then starts a product refresh without awaiting it,
 * so this view model sees later state only through that event. Event callbacks are posted to the
 * UI thread before they touch bound properties.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia
{
    public class SubscribeNowViewModel : ViewModelBase
    {
        private readonly IRegionManager _regionManager;
        private readonly IStringResource _stringResource;
        private readonly IEventAggregator _ea;
        private readonly ISubscriptionService _subscription;

        private string _priceText = string.Empty;
        /// <summary>
        /// Keeps the "/year" default until the service reports a non-empty period label.
        /// </summary>
        private string _periodText = "/year";
        private string _statusText = string.Empty;
        private bool _busy = false;

        public DelegateCommand NavigateBackToMasterCommand { get; }
        public DelegateCommand PurchaseCommand { get; }
        public DelegateCommand RestoreCommand { get; }

        public string PriceText { get => _priceText; set => SetProperty(ref _priceText, value); }
        public string PeriodText { get => _periodText; set => SetProperty(ref _periodText, value); }
        public string StatusText { get => _statusText; set => SetProperty(ref _statusText, value); }

        public bool Busy
        {
            get => _busy;
            set
            {
                // SetProperty returns true only when the value actually changes, so CanExecute is
                // re-queried only then; this disables both commands while an operation runs and
                // enables them again afterwards.
                if (SetProperty(ref _busy, value))
                {
                    PurchaseCommand.RaiseCanExecuteChanged();
                    RestoreCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public SubscribeNowViewModel(
            IRegionManager regionManager,
            IStringResource stringResource,
            IEventAggregator ea,
            ISubscriptionService subscription)
        {
            _regionManager = regionManager;
            _stringResource = stringResource;
            _ea = ea;
            _subscription = subscription;

            NavigateBackToMasterCommand = new DelegateCommand(NavigateBackToMaster);
            // The canExecute delegates read Busy, which is why the Busy setter must raise
            // RaiseCanExecuteChanged for the buttons to update.
            PurchaseCommand = new DelegateCommand(async () => await PurchaseAsync(), () => !Busy);
            RestoreCommand = new DelegateCommand(async () => await RestoreAsync(), () => !Busy);

            // Subscribing before ApplyServiceState means a change raised right after the initial
            // read still reaches this view model.
            _subscription.StateChanged += OnSubscriptionStateChanged;
            ApplyServiceState();

            _ = _subscription.RefreshProductsAsync();
        }

        private void OnSubscriptionStateChanged(object? sender, EventArgs e)
        {
            // Posts instead of applying directly, so bound properties are set on the UI thread
            // whatever thread raised the event.
            Dispatcher.UIThread.Post(ApplyServiceState);
        }

        private void ApplyServiceState()
        {
            // A null price is shown as empty text rather than null.
            PriceText = _subscription.FormattedPrice ?? string.Empty;

            var period = _subscription.PeriodLabel;
            // A null or empty label leaves the previous period text in place; for example, "month"
            // becomes "/month".
            if (!string.IsNullOrEmpty(period))
                PeriodText = "/" + period;
        }

        private async Task PurchaseAsync()
        {
            // Busy is set before the await so a second tap cannot start another purchase, and the
            // finally block clears it even if the service throws.
            Busy = true;
            try
            {
                var result = await _subscription.PurchaseYearlyAsync();
                StatusText = result switch
                {
                    SubscriptionPurchaseResult.Purchased => "Subscription active. Thanks!",
                    SubscriptionPurchaseResult.Restored => "Subscription restored.",
                    SubscriptionPurchaseResult.Cancelled => "Purchase cancelled.",
                    SubscriptionPurchaseResult.Failed => "Purchase failed. Try again later.",
                    SubscriptionPurchaseResult.NoProduct => "Subscription is unavailable on this device.",
                    SubscriptionPurchaseResult.Deferred => "Awaiting approval (Ask to Buy).",
                    _ => string.Empty,
                };

                // Only Purchased and Restored leave the screen; every other result stays here so
                // StatusText stays visible.
                if (result == SubscriptionPurchaseResult.Purchased || result == SubscriptionPurchaseResult.Restored)
                    NavigateToManageView();
            }
            finally
            {
                Busy = false;
            }
        }

        private async Task RestoreAsync()
        {
            Busy = true;
            try
            {
                var result = await _subscription.RestoreAsync();
                // Results not listed here, such as Purchased or Cancelled, clear the status text.
                StatusText = result switch
                {
                    SubscriptionPurchaseResult.Restored => "Subscription restored.",
                    SubscriptionPurchaseResult.NoProduct => "No previous purchase found.",
                    SubscriptionPurchaseResult.Failed => "Restore failed. Try again later.",
                    _ => string.Empty,
                };

                if (result == SubscriptionPurchaseResult.Restored)
                    NavigateToManageView();
            }
            finally
            {
                Busy = false;
            }
        }

        private void NavigateBackToMaster()
        {
            var navParams = new NavigationParameters();
            navParams.Add("viewtype", "SettingsScreen");
            _regionManager.RequestNavigate("MasterDetailView", "SettingsScreen", navParams);
        }

        private void NavigateToManageView()
        {
            // The active view in MainView decides the target: if it is the SubscribeNow view, the
            // screen fills MainView and returns to the tab container; otherwise it returns to the
            // detail pane.
            bool isMobileMode = false;

            if (_regionManager.Regions.ContainsRegionWithName("MainView"))
            {
                var mainViewRegion = _regionManager.Regions["MainView"];
                var activeView = mainViewRegion.ActiveViews?.FirstOrDefault();
                // The match uses the type name string, so renaming that view class sends
                // navigation down the non-mobile path.
                if (activeView != null && activeView.GetType().Name == "SubscribeNow")
                    isMobileMode = true;
            }

            if (isMobileMode)
                _regionManager.RequestNavigate("MainView", "MobileTabsContainer");
            else
                _regionManager.RequestNavigate("MasterDetailView", "Subscriptions");
        }
    }
}
