using System;
using System.IO;

namespace welvorix.core;

public static class DbConstants
{
    /// <summary>
    /// Returns the SQLite file path for an account; on Windows and macOS it also creates the
    /// account folder.
    /// </summary>
    public static string DatabasePath(string accountName)
    {
        var p = EnvironmentUtils.GetFolderPath();
        string? dbPath;
        if (OperatingSystem.IsWindows())
        {
            var full = Path.Combine(p ?? "", accountName);
            if (!Directory.Exists(full))
                Directory.CreateDirectory(full);

            // Move a legacy database into the per-account location
            var productionDb = p + "\\WelvoRix\\welvorix.db";
            var newDb = p + "\\" + accountName + "\\sqlite.db";
            if (File.Exists(productionDb) && !File.Exists(newDb))
                File.Copy(productionDb, newDb);
            if (File.Exists(productionDb))
                File.Delete(productionDb);

            dbPath = newDb;
        }
        else if (OperatingSystem.IsMacOS())
        {
            var full = Path.Combine(p ?? "", accountName);
            if (!Directory.Exists(full))
                Directory.CreateDirectory(full);
            dbPath = p + "/" + accountName + "/sqlite.db";
        }
        else if (OperatingSystem.IsAndroid())
        {
            // Android ignores accountName, so all accounts share one database file.
            dbPath = p + "/sqlite.db";
        }
        else
        {
            // iOS, Linux and other platforms use MyDocuments and ignore accountName.
            // Create makes the folder when missing; without it the path would be the root's /sqlite.db.
            p = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            dbPath = p + "/sqlite.db"; // iOS / Linux fallback
        }
        return dbPath;
    }

    /// <summary>
    /// Path of the legacy Settings.db file used before a data migration.
    /// </summary>
    public static string LegacyDatabasePath(string package)
    {
        var p = EnvironmentUtils.GetFolderPath();
        // Relative path built from the package name; the folder value p is not used.
        return "data/data/" + package + "/databases/Settings.db";
    }

    /// <summary>
    /// Always returns an empty string whatever the argument.
    /// </summary>
    public static string CopyDb(string targetFileName)
    {
        try
        {
            return "";
        }
        catch (Exception)
        {
            return "";
        }
    }
}
