/*
 * Builds message-view visuals in code instead of markup: a helper that asks the user for one file
 * and returns its local path, and factory methods that return controls for reaction tags, incoming
 * file requests and status lines. Each template binds to properties of whatever item becomes its
 * DataContext (Emoji, FileName, Timestamp, Text), so it has to be used per item. The file-request
 * template needs a host control to look up resources. Its buttons reach commands on the
 * DataContext of the nearest ancestor ListBox, passing the item itself. The picker works only
 * under a classic desktop lifetime that has a main window.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace welvorix.avalonia
{
    public partial class MessageDetail : UserControl
    {
        #region Helper Methods

        /// <summary>
        /// Opens a single-selection dialog on the main window's storage provider and returns the
        /// chosen file's local path. It returns null when the user cancels or when there is no
        /// desktop main window or storage provider. forCamera changes only the dialog title and the
        /// filter.
        /// </summary>
        private async Task<string?> PickFileAsync(bool forCamera = false)
        {
            if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime lifetime)
            {
                var mainWindow = lifetime.MainWindow;
                if (mainWindow?.StorageProvider != null)
                {
                    var fileTypeFilter = forCamera
                        ? new Avalonia.Platform.Storage.FilePickerFileType("Images")
                        : new Avalonia.Platform.Storage.FilePickerFileType("All Files") { Patterns = new[] { "*.*" } };

                    var files = await mainWindow.StorageProvider.OpenFilePickerAsync(new Avalonia.Platform.Storage.FilePickerOpenOptions
                    {
                        Title = forCamera ? "Select Image" : "Select File to Share",
                        AllowMultiple = false,
                        FileTypeFilter = new[] { fileTypeFilter }
                    });

                    // The user cancelling leaves the list empty, which gives null. With
                    // AllowMultiple false only the first entry matters, and LocalPath turns its
                    // URI into a filesystem path.
                    return files.Count > 0 ? files[0].Path.LocalPath : null;
                }
            }
            // Non-desktop lifetimes fall through to here, so callers must handle null even when no
            // dialog was shown.
            return null;
        }

        #endregion

        #region Templates

        /// <summary>
        /// Children of this panel flow side by side and move to a new row when the available width
        /// runs out.
        /// </summary>
        private static Panel CreateWrapItemsPanel()
        {
            return new WrapPanel();
        }

        /// <summary>
        /// Each tag is a rounded grey pill showing the reaction's Emoji.
        /// </summary>
        private static Control CreateTagTemplate()
        {
            var text = new TextBlock
            {
                FontSize = 14,
                FontFamily = FontFamily.Default
            };
            // The path is resolved against the DataContext, so the item this tag is built for must
            // expose an Emoji property.
            text.Bind(TextBlock.TextProperty, new Binding("Emoji"));

            return new Border
            {
                Background = new ImmutableSolidColorBrush(0xFFF0F0F0),
                CornerRadius = new Avalonia.CornerRadius(10),
                Padding = new Avalonia.Thickness(4, 2, 4, 2),
                Margin = new Avalonia.Thickness(1),
                Child = text
            };
        }

        /// <summary>
        /// host is used only for FindResource, so it must sit where "attach_regular" and
        /// "DateToShortTimeStringConverter" can be found. Any result that is not a Geometry or an
        /// IValueConverter becomes null through the as casts.
        /// </summary>
        internal static Control CreateFileRequestTemplate(Control host)
        {
            // ImmutableSolidColorBrush takes a packed ARGB value. This opaque grey is shared by
            // the icon and the subtitle.
            var grayBrush = new ImmutableSolidColorBrush(0xFF808080);

            var icon = new PathIcon
            {
                Data = host.FindResource("attach_regular") as Geometry,
                Foreground = grayBrush,
                Width = 20,
                Height = 20
            };

            var fileName = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            fileName.Bind(TextBlock.TextProperty, new Binding("FileName"));
            fileName.Classes.Add("MBodyTextStyle");

            var header = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8
            };
            header.Children.Add(icon);
            header.Children.Add(fileName);

            var subtitle = new TextBlock
            {
                Text = "wants to send you a file",
                Foreground = grayBrush
            };
            subtitle.Classes.Add("MSecondaryTextStyle");

            var denyButton = new Button
            {
                Content = "Deny",
                Width = 100,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            denyButton.Classes.Add("Gray");
            denyButton.Classes.Add("ButtonStyle");
            // The template's own DataContext is the request item, so the command is looked up on
            // the DataContext of the ListBox found by the ancestor search. It binds only once the
            // control is inside a ListBox.
            denyButton.Bind(Button.CommandProperty, new Binding("DataContext.RejectImageCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) }
            });
            // An empty Binding yields the current DataContext, so the command receives the request
            // item itself. The accept button below does the same.
            denyButton.Bind(Button.CommandParameterProperty, new Binding());

            var acceptButton = new Button
            {
                Content = "Accept",
                Width = 100,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF)
            };
            acceptButton.Classes.Add("AnswerCall");
            acceptButton.Classes.Add("ButtonStyle");
            acceptButton.Bind(Button.CommandProperty, new Binding("DataContext.AcceptImageCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) }
            });
            acceptButton.Bind(Button.CommandParameterProperty, new Binding());

            var buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 10,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Avalonia.Thickness(0, 4, 0, 0)
            };
            buttons.Children.Add(denyButton);
            buttons.Children.Add(acceptButton);

            var time = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // The Timestamp value passes through the converter found on host before it is shown.
            // If that converter is null, the raw value is displayed.
            time.Bind(TextBlock.TextProperty, new Binding("Timestamp")
            {
                Converter = host.FindResource("DateToShortTimeStringConverter") as IValueConverter
            });
            time.Classes.Add("MSecondaryTextStyle");

            var content = new StackPanel
            {
                Spacing = 8
            };
            content.Children.Add(header);
            content.Children.Add(subtitle);
            content.Children.Add(buttons);
            content.Children.Add(time);

            // Only the bottom-left corner is square. MaxWidth together with left alignment keeps
            // the card from stretching across the list.
            return new Border
            {
                Margin = new Avalonia.Thickness(10),
                Padding = new Avalonia.Thickness(12),
                HorizontalAlignment = HorizontalAlignment.Left,
                Background = new ImmutableSolidColorBrush(0xFFF5F5F5),
                BorderBrush = new ImmutableSolidColorBrush(0xFFE0E0E0),
                BorderThickness = new Avalonia.Thickness(1),
                CornerRadius = new Avalonia.CornerRadius(15, 15, 15, 0),
                MaxWidth = 280,
                Child = content
            };
        }

        /// <summary>
        /// Returns a centred, italic grey line inside a light rounded border, bound to the item's
        /// Text property.
        /// </summary>
        internal static Control CreateStatusTemplate()
        {
            var text = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                FontStyle = FontStyle.Italic,
                Foreground = new ImmutableSolidColorBrush(0xFF808080),
                TextWrapping = TextWrapping.Wrap
            };
            // Wrapping is switched on above, so long status text breaks onto further lines inside
            // the centred border.
            text.Bind(TextBlock.TextProperty, new Binding("Text"));
            text.Classes.Add("MSecondaryTextStyle");

            return new Border
            {
                Margin = new Avalonia.Thickness(10, 5, 10, 5),
                Padding = new Avalonia.Thickness(8, 4, 8, 4),
                HorizontalAlignment = HorizontalAlignment.Center,
                Background = new ImmutableSolidColorBrush(0xFFF0F0F0),
                CornerRadius = new Avalonia.CornerRadius(10),
                Child = text
            };
        }

        #endregion
    }
}
