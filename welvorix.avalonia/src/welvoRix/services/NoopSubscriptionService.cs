/*
 * Implements ISubscriptionService with fixed answers: always ready and subscribed, with no expiry,
 * price or period. The StateChanged event's add and remove do nothing, so handlers are never
 * called. Initialization and refresh complete at once, and purchase and restore always report
 * Failed.
 */
using System;
using System.Threading.Tasks;
using welvorix.services.interfaces;

namespace welvorix.services;

/// <summary>
/// Placeholder subscription service. Reports ready+subscribed so the app
/// boots normally.
/// </summary>
public class NoopSubscriptionService : ISubscriptionService
{
    public string YearlyProductId => "com.example.softphone.yearly";
    public bool IsReady => true;
    public bool IsSubscribed => true;
    public DateTimeOffset? ExpiryDate => null;
    public string? FormattedPrice => null;
    public string? PeriodLabel => null;

    public event EventHandler? StateChanged { add { } remove { } }

    public Task InitializeAsync() => Task.CompletedTask;
    public Task RefreshProductsAsync() => Task.CompletedTask;
    public Task<SubscriptionPurchaseResult> PurchaseYearlyAsync() => Task.FromResult(SubscriptionPurchaseResult.Failed);
    public Task<SubscriptionPurchaseResult> RestoreAsync() => Task.FromResult(SubscriptionPurchaseResult.Failed);
}
