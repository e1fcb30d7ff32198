namespace WelvoRix.Windows
{
    /// <summary>
    /// The SIP presets an account can be set up from; the setup screens bind them as int.
    /// </summary>
    public enum PreconfiguredSIPs
    {
        None,
        Office365,
        Microsoft365,
        Zoom
    }
}
