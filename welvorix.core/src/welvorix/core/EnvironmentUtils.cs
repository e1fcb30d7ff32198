namespace welvorix.core;

/// <summary>
/// Shared platform path helpers.
/// </summary>
public class EnvironmentUtils
{
    /// <summary>
    /// Platform-neutral root directory for application data storage.
    /// On desktop targets this is the user's ApplicationData folder; on mobile targets it
    /// is the app's internal storage (MyDocuments on iOS which maps to the app sandbox).
    /// Callers must append the platform-specific sub-directory as needed.
    /// </summary>
    public static string GetFolderPath(bool recordings = false)
    {
        // Root folder only; callers append account or product sub-folders. The recordings argument
        // is not used.
        if (OperatingSystem.IsWindows())
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        if (OperatingSystem.IsMacOS())
            return Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? string.Empty, "Library", "Application Support");

        if (OperatingSystem.IsIOS())
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);  // iOS Documents is the right writable root

        if (OperatingSystem.IsAndroid())
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); // Android internal app storage


        if (OperatingSystem.IsLinux())
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        // Any other platform throws, so DbConstants.DatabasePath fails there as well.
        throw new NotImplementedException("Unknown platform");
    }
}
