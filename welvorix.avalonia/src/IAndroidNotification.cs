namespace welvorix.avalonia
{
    /// <summary>
    /// The Android host's notification service; App takes it over from the host container and
    /// MobileTabs resolves it before starting the background service.
    /// </summary>
    public interface IAndroidNotification
    {
    }
}
