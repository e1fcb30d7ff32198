/*
 * Appends timestamped lines to a text file and swallows every exception, so logging never throws.
 * The path is static and shared by all instances. SetLogPath ignores blank paths and creates the
 * directory. If no path is set, the first LogInfo picks a dated file under ApplicationData and
 * keeps it. A static lock serializes writes.
 */
using welvorix.services.interfaces;
using System;
using System.IO;

namespace welvorix.services;

public class DummyLogger : INativeLogger
{
    private static readonly object _lock = new object();
    private static string? _path;

    public static void SetLogPath(string? path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path))
                return;

            var dir = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);

            _path = path;
        }
        catch
        {
            // don't throw - logging must never crash the app
        }
    }

    public void LogInfo(string message)
    {
        try
        {
            var path = _path;
            if (string.IsNullOrEmpty(path))
            {
                var appdir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                if (string.IsNullOrEmpty(appdir))
                    return;

                var logsDir = System.IO.Path.Combine(appdir, "SessionCloud");
                Directory.CreateDirectory(logsDir);

                var name = System.IO.Path.GetFileNameWithoutExtension("siplog.txt");
                var ext = System.IO.Path.GetExtension("siplog.txt");
                // Gives "siplog", eight date digits, then ".txt".
                path = System.IO.Path.Combine(logsDir, $"{name}{DateTime.Now:yyyyMMdd}{ext}");
                // Cached, so later writes keep going to this file even after the date changes.
                _path = path;
            }

            // Trailing CR/LF are stripped, so each entry ends with exactly one newline.
            var line = $"{DateTime.Now:HH:mm:ss.fff} {message?.TrimEnd('\r', '\n')}\n";

            lock (_lock)
            {
                System.IO.File.AppendAllText(path, line);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Always false.
    /// </summary>
    public bool CheckAndroidVersion15()
    {
        return false;
    }
}
