/*
 * Builds in code the visual tree for one sent chat message: a right-aligned bubble with an
 * optional image thumbnail, a video or file attachment and selectable text, then a reactions strip
 * and a row with the time and a delivery check. Every displayed value comes from reflection
 * bindings against the item's data context. Every action goes to a command on the enclosing
 * ListBox's DataContext, so the tree only has working commands when it is hosted under a ListBox.
 * Converters and icon geometries are looked up by resource key through FindStaticResource.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using NAudio.Wave;
using Serilog;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.services;
using welvorix.services.interfaces;
using System.Collections.Concurrent;
using System.Linq;
using static welvorix.services.interfaces.ISettingsService;

namespace welvorix.avalonia;

public partial class MessageDetail : UserControl
{
    /// <summary>
    /// Looks in this control's resources first, then in the application's. It returns null when
    /// neither has the key, or when there is no current Application.
    /// </summary>
    private object? FindStaticResource(string key) =>
        this.FindResource(key) ?? Application.Current?.FindResource(key);

    /// <summary>
    /// The `as` cast means a missing key, or a resource that is not an IValueConverter, gives a
    /// binding with no converter, so the raw property value is passed through unchanged.
    /// </summary>
    private ReflectionBinding ConvertedBinding(string path, string converterKey) =>
        new ReflectionBinding(path) { Converter = FindStaticResource(converterKey) as IValueConverter };

    /// <summary>
    /// The item's own DataContext is the message, so commands are reached through the nearest
    /// ListBox ancestor. For example, "ViewFullImageCommand" resolves to
    /// ListBox.DataContext.ViewFullImageCommand.
    /// </summary>
    private static ReflectionBinding ListBoxCommandBinding(string commandName) =>
        new ReflectionBinding("DataContext." + commandName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) }
        };

    /// <summary>
    /// Feeds ImageMimeType, FileName, FileUrl and EncryptionKey, in that order, to the
    /// multi-converter. The converter receives them as a positional array, so reordering the
    /// bindings changes what it sees.
    /// </summary>
    private MultiBinding IsVideoBinding(object? converterParameter) =>
        new MultiBinding
        {
            Converter = FindStaticResource("IsVideoMultiConverter") as IMultiValueConverter,
            ConverterParameter = converterParameter,
            Bindings =
            {
                new ReflectionBinding("ImageMimeType"),
                new ReflectionBinding("FileName"),
                new ReflectionBinding("FileUrl"),
                new ReflectionBinding("EncryptionKey")
            }
        };

    /// <summary>
    /// Returns a new, uncached tree on each call. Children are appended in display order, so the
    /// order of the Add calls is the on-screen order.
    /// </summary>
    private Control BuildSentMessageItem()
    {
        var root = new StackPanel
        {
            Orientation = Orientation.Vertical,
            Margin = new Thickness(10),
            Spacing = 5
        };

        var bubbleRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        root.Children.Add(bubbleRow);

        // CornerRadius takes top-left, top-right, bottom-right, bottom-left, so only the
        // bottom-right corner stays square.
        var bubble = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFFF5F5F5),
            BorderThickness = new Thickness(1),
            Padding = new Thickness(5),
            CornerRadius = new CornerRadius(15, 15, 0, 15),
            HorizontalAlignment = HorizontalAlignment.Right,
            MaxWidth = 280
        };
        bubbleRow.Children.Add(bubble);

        var emojiPicker = new EmojiPicker();
        emojiPicker.Bind(EmojiPicker.EmojiCommandProperty, ListBoxCommandBinding("ReactToMessageCommand"));
        // Attaching only registers the emoji flyout on the bubble; it opens when
        // ShowAttachedFlyout is called for the bubble.
        FlyoutBase.SetAttachedFlyout(bubble, new Flyout
        {
            Placement = PlacementMode.Top,
            Content = emojiPicker
        });

        var bubbleContent = new StackPanel();
        bubble.Child = bubbleContent;

        // Image thumbnail
        var imageButton = new Button
        {
            Padding = new Thickness(0),
            Margin = new Thickness(5)
        };
        imageButton.Classes.Add("Transparent");
        // The button shows or hides with ImageUrl. Its command parameter is the full ImageUrl,
        // while the thumbnail displays ThumbnailUrl.
        imageButton.Bind(Visual.IsVisibleProperty, ConvertedBinding("ImageUrl", "NotNullToVisibilityConverter"));
        imageButton.Bind(Button.CommandProperty, ListBoxCommandBinding("ViewFullImageCommand"));
        imageButton.Bind(Button.CommandParameterProperty, new ReflectionBinding("ImageUrl"));
        AutomationProperties.SetName(imageButton, AppResources.A11yViewImage);

        var thumbnail = new Image
        {
            MaxWidth = 120,
            MaxHeight = 120,
            Stretch = Stretch.Uniform
        };
        thumbnail.Bind(Image.SourceProperty, ConvertedBinding("ThumbnailUrl", "UrlToBitmapConverter"));
        imageButton.Content = thumbnail;
        bubbleContent.Children.Add(imageButton);

        // File or video attachment
        var filePanel = new StackPanel();
        // This panel gates both the video and the file buttons, so neither can appear when FileUrl
        // fails the visibility converter.
        filePanel.Bind(Visual.IsVisibleProperty, ConvertedBinding("FileUrl", "NotNullToVisibilityConverter"));
        bubbleContent.Children.Add(filePanel);

        var videoButton = new Button
        {
            Padding = new Thickness(0),
            Margin = new Thickness(5),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        videoButton.Classes.Add("Transparent");
        videoButton.Bind(Button.CommandProperty, ListBoxCommandBinding("PlayVideoCommand"));
        videoButton.Bind(Button.CommandParameterProperty, new ReflectionBinding("FileUrl"));
        AutomationProperties.SetName(videoButton, AppResources.A11yPlayVideo);
        // A null parameter asks the converter for the video case; the file button uses the same
        // inputs with "Invert" for the opposite case.
        videoButton.Bind(Visual.IsVisibleProperty, IsVideoBinding(null));
        filePanel.Children.Add(videoButton);

        var videoGrid = new Grid
        {
            Width = 200,
            Height = 140
        };
        videoButton.Content = videoGrid;

        var videoThumbnail = new Image { Stretch = Stretch.UniformToFill };
        videoThumbnail.Bind(Image.SourceProperty, ConvertedBinding("FileUrl", "VideoThumbnailConverter"));
        videoGrid.Children.Add(new Border
        {
            Background = new ImmutableSolidColorBrush(0xFF1A1A1A),
            CornerRadius = new CornerRadius(12),
            ClipToBounds = true,
            Child = videoThumbnail
        });

        // An overlay at alpha 0x40, about 25 percent black, dims the thumbnail behind the play
        // badge.
        videoGrid.Children.Add(new Border
        {
            Background = new ImmutableSolidColorBrush(0x40000000),
            CornerRadius = new CornerRadius(12)
        });

        // A round 40 by 40 badge at alpha 0x90, about 56 percent black, centres a white play icon
        // over the thumbnail.
        videoGrid.Children.Add(new Border
        {
            Background = new ImmutableSolidColorBrush(0x90000000),
            CornerRadius = new CornerRadius(20),
            Width = 40,
            Height = 40,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Child = new PathIcon
            {
                Data = FindStaticResource("play_regular") as Geometry,
                Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF),
                Width = 20,
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            }
        });

        // Background and border use alpha 0, so the button draws no chrome of its own around the
        // file row.
        var fileButton = new Button
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFF),
            BorderBrush = new ImmutableSolidColorBrush(0x00FFFFFF),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(5),
            Margin = new Thickness(5),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        fileButton.Bind(Button.CommandProperty, ListBoxCommandBinding("OpenFileCommand"));
        fileButton.Bind(Button.CommandParameterProperty, new ReflectionBinding("FileUrl"));
        AutomationProperties.SetName(fileButton, AppResources.A11yOpenFile);
        fileButton.Bind(Visual.IsVisibleProperty, IsVideoBinding("Invert"));
        // The theme repaints PART_ContentPresenter on hover and press. These two styles keep it
        // transparent in both states so the row never highlights.
        fileButton.Styles.Add(new Style(x => x.OfType<Button>().Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF)) }
        });
        fileButton.Styles.Add(new Style(x => x.OfType<Button>().Class(":pressed").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF)) }
        });
        filePanel.Children.Add(fileButton);

        var fileContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        fileButton.Content = fileContent;

        var fileIcon = new PathIcon
        {
            Foreground = new ImmutableSolidColorBrush(0xFF555555),
            Width = 18,
            Height = 18,
            VerticalAlignment = VerticalAlignment.Center
        };
        // The icon geometry is chosen from FileUrl by the converter rather than being fixed here.
        fileIcon.Bind(PathIcon.DataProperty, ConvertedBinding("FileUrl", "FileIconConverter"));
        fileContent.Children.Add(fileIcon);

        // With MaxWidth 180 and character ellipsis, long file names are cut off with "…" instead
        // of widening the bubble, which is capped at 280.
        var fileName = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 180
        };
        fileName.Bind(TextBlock.TextProperty, new ReflectionBinding("FileName"));
        fileName.Classes.Add("MBodyTextStyle");
        fileContent.Children.Add(fileName);

        // Message text
        var messageText = new SelectableTextBlock { Padding = new Thickness(5) };
        // "Wrap" lets long text wrap within the bubble's width limit instead of overflowing it.
        messageText.Classes.Add("MBodyTextStyle");
        messageText.Classes.Add("Wrap");
        // The text block is hidden when Text fails the converter, so image-only and file-only
        // messages show no empty padded line.
        messageText.Bind(Visual.IsVisibleProperty, ConvertedBinding("Text", "NotNullToVisibilityConverter"));
        messageText.Bind(TextBlock.TextProperty, new ReflectionBinding("Text"));
        bubbleContent.Children.Add(messageText);

        // Reactions
        var reactions = new ItemsControl
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, -3, 0, 0),
            ItemsPanel = new FuncTemplate<Panel?>(() => CreateWrapItemsPanel()),
            ItemTemplate = new FuncDataTemplate<MessageReaction>((reaction, _) => CreateTagTemplate())
        };
        // The template lambda ignores its reaction argument. Each generated tag gets its reaction
        // through its DataContext.
        reactions.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("Reactions"));
        // Visibility follows Reactions.Count rather than Reactions itself, so an empty list hides
        // the strip. The negative top margin pulls it up against the bubble.
        reactions.Bind(Visual.IsVisibleProperty, ConvertedBinding("Reactions.Count", "CollectionCountToVisibilityConverter"));
        root.Children.Add(reactions);

        // Time and delivery state
        var statusRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 5
        };
        root.Children.Add(statusRow);

        var timeLabel = new Label();
        // The Timestamp goes through the converter into the Label's Content; without that resource
        // the raw value would be shown.
        timeLabel.Bind(ContentControl.ContentProperty, ConvertedBinding("Timestamp", "DateToShortTimeStringConverter"));
        timeLabel.Classes.Add("MSecondaryTextStyle");
        statusRow.Children.Add(timeLabel);

        var deliveredIcon = new PathIcon
        {
            Data = FindStaticResource("checkmark_regular") as Geometry,
            Width = 12,
            Height = 12,
            Foreground = new ImmutableSolidColorBrush(0xFF4CAF50)
        };
        // IsVisible is bound with no converter, so IsDelivered has to supply a bool directly.
        deliveredIcon.Bind(Visual.IsVisibleProperty, new ReflectionBinding("IsDelivered"));
        statusRow.Children.Add(deliveredIcon);

        // Only the outer panel is returned; every binding inside resolves against whatever
        // DataContext the caller gives it.
        return root;
    }
}
