/*
 * Shows a single-file open dialog on the app's current top-level surface and returns a path that
 * ordinary file APIs can open. PickFileAsync turns the requested extensions into name patterns and
 * asks GetTopLevel for the window or view whose storage provider hosts the dialog. On iOS and
 * Android it always copies the picked content into the temp folder. Elsewhere it returns the
 * file's own local path and copies only when there is none. An empty string means there was no top
 * level or nothing was picked.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using welvorix.services;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace welvorix.avalonia.Services
{
    public class FilePickerService : IFilePickerService
    {
        public async Task<string> PickFileAsync(string pickerTitle, List<string> fileTypes, object? obj)
        {
            var topLevel = GetTopLevel();
            if (topLevel is null)
                return string.Empty;

            // Extensions are accepted with or without the dot, so "pdf" and ".pdf" both become
            // "*.pdf".
            var patterns = fileTypes.Select(e => e.StartsWith(".") ? "*" + e : "*." + e).ToArray();

            var options = new FilePickerOpenOptions
            {
                Title = pickerTitle,
                AllowMultiple = false,
                FileTypeFilter = new[]
                {
                    new FilePickerFileType(pickerTitle) { Patterns = patterns }
                }
            };

            var result = await topLevel.StorageProvider.OpenFilePickerAsync(options);
            if (result is { Count: > 0 } && result[0] is { } storageFile)
            {
                // On mobile the picked item is always copied, so the caller gets a temp-folder
                // path it can open directly.
                if (OperatingSystem.IsIOS() || OperatingSystem.IsAndroid())
                {
                    var ext = Path.GetExtension(storageFile.Name);
                    if (string.IsNullOrEmpty(ext)) ext = ".tmp";
                    // The temp name is a 32-character hex GUID plus the picked file's extension,
                    // so "report.pdf" becomes <guid>.pdf. A name with no extension gets ".tmp".
                    var destPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);

                    await using var inputStream = await storageFile.OpenReadAsync();
                    await using var outputStream = File.Create(destPath);
                    await inputStream.CopyToAsync(outputStream);

                    return destPath;
                }

                // TryGetLocalPath yields null when the item has no file-system path. In that case
                // the content is copied to a temp file, the same way as on mobile.
                var path = storageFile.TryGetLocalPath();
                if (path is not null)
                    return path;

                var ext2 = Path.GetExtension(storageFile.Name);
                if (string.IsNullOrEmpty(ext2)) ext2 = ".tmp";
                var copyPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext2);

                await using var srcStream = await storageFile.OpenReadAsync();
                await using var dstStream = File.Create(copyPath);
                await srcStream.CopyToAsync(dstStream);

                return copyPath;
            }

            return string.Empty;
        }

        private static TopLevel? GetTopLevel()
        {
            // The surface is chosen by lifetime kind. Desktop apps use the main window, which is
            // null until one is set. Single-view apps resolve the top level from the main view.
            // Activity lifetimes and any other lifetime use ActiveTopLevelHolder.Current.
            var lifetime = Application.Current?.ApplicationLifetime;

            if (lifetime is IClassicDesktopStyleApplicationLifetime desktop)
                return desktop.MainWindow;

            if (lifetime is IActivityApplicationLifetime)
                return ActiveTopLevelHolder.Current;

            if (lifetime is ISingleViewApplicationLifetime singleView)
                return TopLevel.GetTopLevel(singleView.MainView);

            return ActiveTopLevelHolder.Current;
        }
    }
}
