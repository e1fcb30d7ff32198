namespace welvorix.services.interfaces;

using System;

/// <summary>
/// Cross-platform abstraction over a one-year auto-renewing subscription.
/// Consumers read <see cref="IsSubscribed"/> / <see cref="ExpiryDate"/> rather than the store APIs.
/// </summary>
public interface ISubscriptionService
{
    /// <summary>Store product ID for the yearly subscription.</summary>
    string YearlyProductId { get; }

    /// <summary>True once a subscription product has been resolved and can be purchased.</summary>
    bool IsReady { get; }

    /// <summary>True while the subscription is owned.</summary>
    bool IsSubscribed { get; }

    /// <summary>Local expiry date of the yearly subscription when ownership can be read; null otherwise.</summary>
    DateTimeOffset? ExpiryDate { get; }

    /// <summary>Store-formatted price of the yearly subscription; empty until resolved.</summary>
    string FormattedPrice { get; }

    /// <summary>Localised term label for the yearly subscription; empty until resolved.</summary>
    string PeriodLabel { get; }

    /// <summary>Raised when the ownership snapshot changes (initialise, purchase, restore).</summary>
    event EventHandler StateChanged;

    /// <summary>Resolves product metadata and loads ownership.</summary>
    System.Threading.Tasks.Task InitializeAsync();

    /// <summary>Refreshes product metadata and ownership.</summary>
    System.Threading.Tasks.Task RefreshProductsAsync();

    /// <summary>Starts the yearly subscription purchase flow.</summary>
    System.Threading.Tasks.Task<SubscriptionPurchaseResult> PurchaseYearlyAsync();

    /// <summary>Refreshes ownership of the subscription.</summary>
    System.Threading.Tasks.Task<SubscriptionPurchaseResult> RestoreAsync();
}

/// <summary>
/// Cancelled and Deferred differ from Failed: a deferred purchase may complete later.
/// </summary>
public enum SubscriptionPurchaseResult
{
    Purchased,
    Restored,
    Cancelled,
    Failed,
    Deferred,
    /// <summary>
    /// NoProduct means the product was never resolved, matching IsReady being false.
    /// </summary>
    NoProduct,
}
