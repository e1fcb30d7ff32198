using System.IO;

namespace WelvoRix.Core
{
    public static class DbConstants
    {
        
        /// <summary>
        /// Builds the settings database path for an account, creating the account folder on Windows
        /// and macOS.
        /// </summary>
        public static string DatabasePath(string accountName)
        {
            string folderName = EnvironmentUtils.GetFolderPath();
            if (OperatingSystem.IsWindows())
            {
                // on Windows, the settings file lives in a separate sub-folder for each account
                // first, create a sub-folder for each account
                string newPath = Path.Combine(folderName ?? "", accountName);
                if (!Directory.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                }
                
                // check if we need to copy the old database file in the old WelvoRix sub-folder to a new location
                string oldDbPath = folderName + "\\WelvoRix\\welvorix.db";
                // Example: a folder of C:\Users\x\AppData\Roaming and an account of acct give
                // C:\Users\x\AppData\Roaming\acct\sqlite.db.
                string newDbPath = folderName + "\\" + accountName + "\\sqlite.db";
                // Copies only when no new file exists, so an account database already in place is
                // never overwritten.
                if (File.Exists(oldDbPath) && !File.Exists(newDbPath))
                {
                    File.Copy(oldDbPath, newDbPath);
                }

                // The old file is deleted even when it was not copied, so only the first account
                // to run gets its contents.
                if (File.Exists(oldDbPath))
                {
                    File.Delete(oldDbPath);
                }

                return newDbPath;
            }
            else if (OperatingSystem.IsMacOS())
            {
                // on macOS, the settings file lives in a separate sub-folder for each account
                // first, create a sub-folder for each account
                string newPath = Path.Combine(folderName ?? "", accountName);
                if (!Directory.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                } 
                return folderName + "/" + accountName + "/sqlite.db";
            }
            else if (OperatingSystem.IsAndroid())
            {
                // Android uses one database for all accounts, so accountName is ignored.
                return folderName + "/sqlite.db";
            }
            // Any other platform falls back to the Documents folder and one shared file.
            folderName = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return folderName + "/sqlite.db";      // iOS and Linux
        }
        
        
        // Android migration
        public static string LegacyDatabasePath(string package)
        {
            string? folderName = EnvironmentUtils.GetFolderPath();
            // The path is relative, with no leading slash, and the folder found above is not used.
            return "data/data/" + package + "/databases/Settings.db";
        }

        public static async Task<string?> CopyDb(string targetFileName)
        {
            // This feature is not used.
            try
            {
                // An empty string signals success to callers, and null signals failure.
                return ""; // indicates ok to execute
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            return null;
        }
    }
}
