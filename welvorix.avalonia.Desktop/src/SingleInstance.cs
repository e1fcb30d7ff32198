namespace welvorix.avalonia.Desktop;

/// <summary>
/// One desktop process at a time: the first start holds a named mutex and serves a local pipe;
/// a later start finds the mutex taken and writes its link to that pipe.
/// </summary>
static class SingleInstance
{
    private const string Name = "welvorix.avalonia.Desktop";

    // Kept in a static field so the mutex stays held while this process runs.
    private static Mutex? _mutex;
    private static readonly NamedPipeManager _pipe = new NamedPipeManager(Name);

    /// <summary>True when this process is the first one (it then holds the name).</summary>
    public static bool TryAcquirePrimary()
    {
        _mutex = new Mutex(false, Name);
        try
        {
            return _mutex.WaitOne(TimeSpan.Zero);
        }
        catch (AbandonedMutexException)
        {
            // The previous holder ended without releasing it: this process holds it now.
            return true;
        }
    }

    /// <summary>Hands the link to the running process; nothing happens when none answers.</summary>
    public static void SendToPrimary(string uri)
    {
        try
        {
            _pipe.Write(uri, 1000);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>Calls onUri (on a pool thread) with each link a later start sends.</summary>
    public static void StartServer(Action<string> onUri)
    {
        _pipe.ReceiveString += onUri;
        _pipe.StartServer();
    }
}
