// Added for the WPF program's services (WelvoRix.Services): the platform log the call and
// registration code write to, written from the desktop program's DummyLogger (welvorix.avalonia).
using System;
using System.IO;
using WelvoRix.Services.Interfaces;

namespace WelvoRix.Services
{
    /// <summary>
    /// Appends each message as one line to siplogYYYYMMDD.txt in the user's application data
    /// (the date of the first message); logging never throws.
    /// </summary>
    public class DummyLogger : INativeLogger
    {
        private static readonly object _lock = new object();
        private static string _path;

        public void LogInfo(string message)
        {
            try
            {
                var path = _path;
                if (string.IsNullOrEmpty(path))
                {
                    var appdir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    if (string.IsNullOrEmpty(appdir))
                        return;

                    var logsDir = Path.Combine(appdir, "WelvoRix");
                    Directory.CreateDirectory(logsDir);
                    path = Path.Combine(logsDir, $"siplog{DateTime.Now:yyyyMMdd}.txt");
                    _path = path;
                }

                var line = $"{DateTime.Now:HH:mm:ss.fff} {message?.TrimEnd('\r', '\n')}\n";
                lock (_lock)
                {
                    File.AppendAllText(path, line);
                }
            }
            catch
            {
            }
        }
    }
}
