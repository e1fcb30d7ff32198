namespace WelvoRix.Core
{
    public class EnvironmentUtils
    {
        /**
         * this function returns the folder path that we're supposed to
         * use. On Windows, the application data folder is used.
         * In macOS, we use the Library/Application Support path because that
         * is hidden from the user. In iOS and Linux, just use the regular documents folder.
         * In Android, the local application data folder is used.
         */
        public static string GetFolderPath(bool recordings = false)
        {
            if (OperatingSystem.IsWindows())
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
            if (OperatingSystem.IsMacOS())
            {
                // A null HOME makes Path.Combine throw instead of returning a path.
                return Path.Combine(Environment.GetEnvironmentVariable("HOME"),
                    "Library", "Application Support");
            }
            if (OperatingSystem.IsIOS())
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            if (OperatingSystem.IsAndroid())
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            if (OperatingSystem.IsLinux())
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            // Unlisted platforms throw, so callers such as DatabasePath fail before any path is
            // built.
            throw new NotImplementedException("Unknown platform");
        }
    }
}
