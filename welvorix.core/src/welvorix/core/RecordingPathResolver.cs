/*
 * Maps a stored recording path to a file that exists now. It returns the stored path itself if
 * present, otherwise a file of the same name in the folder from
 * EnvironmentUtils.GetFolderPath(true), and otherwise the stored path unchanged.
 */
using System.IO;

namespace welvorix.core;

public static class RecordingPathResolver
{
    public static string Resolve (string storedPath)
    {
        if (string.IsNullOrEmpty (storedPath))
        {
            return string.Empty;
        }

        if (File.Exists (storedPath))
        {
            return storedPath;
        }

        try
        {
            string fileName = Path.GetFileName (storedPath);

            // A path ending in a separator has no file name to relocate.
            if (string.IsNullOrEmpty (fileName))
            {
                return storedPath;
            }

            string fallbackPath = Path.Combine(EnvironmentUtils.GetFolderPath (true), fileName);

            if (File.Exists (fallbackPath))
            {
                return fallbackPath;
            }
        }
        catch
        {
            // Ignore path normalisation failures and fall back to the stored value.
        }

        return storedPath;
    }
}
