/*
 * Builds the tablet message-detail view in code rather than markup. InitializeComponent first
 * fills the control's Resources with converters and installs a template selector for four kinds of
 * message item. It then puts a five-row grid and two full-screen overlays into a root Panel,
 * calling one Build method per section. Each Build method creates its controls, sets their grid
 * row or column, binds visibility, text and commands by path against the DataContext, and returns
 * the section. Several of these methods also store controls in the internal fields, which the name
 * scope registers at the end. The converters must be registered before any Build call, because the
 * bindings look them up by key while the controls are being created.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

public partial class MessageDetailTablet : UserControl
{
    /// <summary>
    /// These fields are assigned as side effects of the Build methods, not here, so each stays null
    /// until its Build method runs inside InitializeComponent; the name-scope registration at the
    /// end of InitializeComponent depends on that ordering.
    /// </summary>
    internal Grid DetailGrid;
    internal DockPanel NewContactDockLayout;
    internal Button BackBtn;
    internal ListBox DetailListBox;
    internal TextBox MessageText;
    internal FileVideoView VideoPlayer;

    /// <summary>
    /// Order matters here: the resources are added first, then the grid sections, then the
    /// overlays, then the name scope. Changing the order would either break the by-key converter
    /// lookups or register fields that are still null.
    /// </summary>
    private void InitializeComponent()
    {
        Resources.Add("DateToShortTimeStringConverter", ResourceFactory.CreateDateToShortTimeStringConverter(null));
        Resources.Add("ViewModeVisibilityConverter", ResourceFactory.CreateViewModeVisibilityConverter(null));
        Resources.Add("MessageSendBtnConverter", ResourceFactory.CreateMessageSendBtnConverter(null));
        Resources.Add("MessageListImageVisibilityConverter", ResourceFactory.CreateMessageListImageVisibilityConverter(null));
        Resources.Add("MessageIconConverter", ResourceFactory.CreateMessageIconConverter(null));
        Resources.Add("MessageListToImageConverter", ResourceFactory.CreateMessageListToImageConverter(null));
        Resources.Add("AvatarInitialsTextConverter", ResourceFactory.CreateAvatarInitialsTextConverter(null));
        Resources.Add("NotNullToVisibilityConverter", ResourceFactory.CreateNotNullToVisibilityConverter(null));
        Resources.Add("UrlToBitmapConverter", ResourceFactory.CreateUrlToBitmapConverter(null));
        Resources.Add("ClipGeometry", ResourceFactory.CreateAvatarClipGeometry(null));
        Resources.Add("FileIconConverter", ResourceFactory.CreateFileIconConverter(null));
        Resources.Add("IsVideoUrlConverter", ResourceFactory.CreateIsVideoUrlConverter(null));
        Resources.Add("IsVideoMultiConverter", ResourceFactory.CreateIsVideoMultiConverter(null));
        Resources.Add("VideoThumbnailConverter", ResourceFactory.CreateVideoThumbnailConverter(null));
        Resources.Add("TextMessageAccessibilityNameConverter", ResourceFactory.CreateTextMessageAccessibilityNameConverter(null));
        Resources.Add("CollectionCountToVisibilityConverter", ResourceFactory.CreateCollectionCountToVisibilityConverter(null));

        var templateSelector = new MessageTemplateSelector();
        templateSelector.AvailableTemplates.Add("Incoming", new FuncDataTemplate<TextMessage>((_, _) => BuildIncomingMessageTemplate()));
        templateSelector.AvailableTemplates.Add("Outgoing", new FuncDataTemplate<TextMessage>((_, _) => BuildOutgoingMessage()));
        templateSelector.AvailableTemplates.Add("FileOffer", new FuncDataTemplate<TextMessage>((_, _) => BuildFileOfferMessage()));
        templateSelector.AvailableTemplates.Add("Status", new FuncDataTemplate<TextMessage>((_, _) => BuildStatusMessage()));
        DataTemplates.Add(templateSelector);

        var rootPanel = new Panel();
        Content = rootPanel;

        DetailGrid = new Grid
        {
            RowDefinitions = new RowDefinitions("50,*,Auto,Auto,40"),
            Classes = { "DesktopMargin" },
        };
        rootPanel.Children.Add(DetailGrid);

        DetailGrid.Children.Add(BuildHeader());

        var headerSeparator = new Separator
        {
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(0, 10, 0, 0),
            Classes = { "HorizontalSeparator" },
        };
        Grid.SetRow(headerSeparator, 0);
        DetailGrid.Children.Add(headerSeparator);

        DetailGrid.Children.Add(BuildDetailListBox());
        DetailGrid.Children.Add(BuildPendingAttachment());
        DetailGrid.Children.Add(BuildFileUploadProgress());
        DetailGrid.Children.Add(BuildImageUploadProgress());
        DetailGrid.Children.Add(BuildDownloadProgress());
        DetailGrid.Children.Add(BuildStatusText());
        DetailGrid.Children.Add(BuildInputBar());

        rootPanel.Children.Add(BuildFullImageOverlay());
        rootPanel.Children.Add(BuildVideoOverlay());

        var nameScope = new NameScope();
        nameScope.Register("DetailGrid", DetailGrid);
        nameScope.Register("NewContactDockLayout", NewContactDockLayout);
        nameScope.Register("BackBtn", BackBtn);
        nameScope.Register("DetailListBox", DetailListBox);
        nameScope.Register("MessageText", MessageText);
        nameScope.Register("VideoPlayer", VideoPlayer);
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Creates the top bar in row 0, with a back button and title on the left and a group-settings
    /// button on the right; it also assigns BackBtn and NewContactDockLayout.
    /// </summary>
    private DockPanel BuildHeader()
    {
        BackBtn = new Button
        {
            Classes = { "Transparent", "ButtonStyle", "Size35" },
            Content = new PathIcon { Data = FindIcon("arrow_left_regular"), Classes = { "Coloured" } },
        };
        // NavigateBackToMasterCommand is resolved by reflection on the DataContext when the
        // binding attaches.
        BackBtn.Bind(Button.CommandProperty, PathBinding("NavigateBackToMasterCommand"));
        AutomationProperties.SetName(BackBtn, AppResources.A11yBack);
        // Back-button visibility depends on two values, so a MultiBinding passes both to the
        // registered ViewModeVisibilityConverter, which returns the final visibility.
        var viewModeBinding = new MultiBinding
        {
            Converter = Resources["ViewModeVisibilityConverter"] as IMultiValueConverter,
        };
        // Both inputs are read from the Application object through an explicit Source, not from
        // the DataContext, so they follow application-wide state.
        viewModeBinding.Bindings.Add(new ReflectionBinding { Path = "ViewMode", Source = Application.Current });
        viewModeBinding.Bindings.Add(new ReflectionBinding { Path = "WideView", Source = Application.Current });
        BackBtn.Bind(Visual.IsVisibleProperty, viewModeBinding);

        // The label starts with IsVisible false; its content is still bound to Title, so it
        // already holds the text whenever it is shown.
        var titleLabel = new Label
        {
            IsVisible = false,
            Classes = { "DPageTitleTextStyle" },
        };
        titleLabel.Bind(ContentControl.ContentProperty, PathBinding("Title"));

        var titleStack = new StackPanel
        {
            Classes = { "Spacing10", "Horizontal" },
            Children = { BackBtn, titleLabel },
        };
        DockPanel.SetDock(titleStack, Dock.Left);

        var roomSettingsButton = new Button
        {
            Margin = new Thickness(0, 0, 10, 0),
            Classes = { "Transparent", "ButtonStyle", "Size35" },
            Content = new PathIcon
            {
                Data = FindIcon("settings_regular"),
                Width = 16,
                Height = 16,
                Classes = { "Coloured" },
            },
        };
        // Docked to the right so that, with LastChildFill off, the button keeps its own size at
        // the far edge.
        DockPanel.SetDock(roomSettingsButton, Dock.Right);
        roomSettingsButton.Bind(Button.CommandProperty, PathBinding("RoomDetailCommand"));
        // The settings button appears only when SelectedMessage.IsGroupChat is true; in a
        // one-to-one chat it stays hidden.
        roomSettingsButton.Bind(Visual.IsVisibleProperty, PathBinding("SelectedMessage.IsGroupChat"));
        ToolTip.SetTip(roomSettingsButton, "Room Settings");
        AutomationProperties.SetName(roomSettingsButton, AppResources.A11yRoomSettings);

        // With LastChildFill set to false, the last child (the settings button) is not stretched
        // across the leftover width, so it keeps its natural size against the right edge.
        NewContactDockLayout = new DockPanel
        {
            LastChildFill = false,
            VerticalAlignment = VerticalAlignment.Top,
            Children = { titleStack, roomSettingsButton },
        };
        Grid.SetRow(NewContactDockLayout, 0);
        return NewContactDockLayout;
    }

    /// <summary>
    /// Creates the message list in row 1, the star row, so it takes all the height the other rows
    /// leave free; it also assigns DetailListBox.
    /// </summary>
    private ListBox BuildDetailListBox()
    {
        DetailListBox = new ListBox
        {
            Margin = new Thickness(0, 10, 0, 10),
            Background = Brushes.White,
            Classes = { "None" },
        };
        // Each item in MessageList is rendered by the template selector registered in
        // InitializeComponent.
        DetailListBox.Bind(ItemsControl.ItemsSourceProperty, PathBinding("MessageList"));
        Grid.SetRow(DetailListBox, 1);
        // The scroll bar stays permanently visible, and horizontal scrolling is disabled so items
        // are measured to the list's width and never scroll sideways.
        ScrollViewer.SetAllowAutoHide(DetailListBox, false);
        ScrollViewer.SetHorizontalScrollBarVisibility(DetailListBox, ScrollBarVisibility.Disabled);
        // This style applies to every generated ListBoxItem. The binding has no Path, so the
        // converter receives the item's DataContext itself and produces its accessibility name;
        // Stretch lets each template span the full row width.
        DetailListBox.Styles.Add(new Style(x => x.OfType<ListBoxItem>())
        {
            Setters =
            {
                new Setter(AutomationProperties.NameProperty, new ReflectionBinding { Converter = ValueConverter("TextMessageAccessibilityNameConverter") }),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
            },
        });
        return DetailListBox;
    }

    /// <summary>
    /// Creates the pending-attachment preview in row 2. It uses a three-column grid of Auto, star
    /// and 30: the image or video goes in column 0, a file row spans columns 0 and 1, and the
    /// dismiss button sits in column 2.
    /// </summary>
    private Border BuildPendingAttachment()
    {
        var pendingImage = new Image
        {
            MaxHeight = 55,
            MaxWidth = 55,
            Stretch = Stretch.Uniform,
        };
        Grid.SetColumn(pendingImage, 0);
        // Both image sources read the same PendingImagePath. One converter loads it as a bitmap,
        // while the other produces a video thumbnail for the video tile.
        pendingImage.Bind(Image.SourceProperty, new ReflectionBinding { Path = "PendingImagePath", Converter = ValueConverter("UrlToBitmapConverter") });
        // Which preview shows is decided by three separate flags: PendingIsImage, PendingIsVideo
        // and PendingIsFile. Any of them that is true is drawn in the shared column 0.
        pendingImage.Bind(Visual.IsVisibleProperty, PathBinding("PendingIsImage"));

        var thumbnailImage = new Image { Stretch = Stretch.UniformToFill };
        thumbnailImage.Bind(Image.SourceProperty, new ReflectionBinding { Path = "PendingImagePath", Converter = ValueConverter("VideoThumbnailConverter") });

        // The 55 by 55 video tile stacks three layers in one cell: the thumbnail, clipped to the 6
        // px corner radius; a translucent dimming layer; and a centred play badge.
        var pendingVideo = new Grid
        {
            Width = 55,
            Height = 55,
            Children =
            {
                new Border
                {
                    // ClipToBounds together with the corner radius keeps the UniformToFill
                    // thumbnail from spilling past the rounded corners.
                    Background = Brush.Parse("#1A1A1A"),
                    CornerRadius = new CornerRadius(6),
                    ClipToBounds = true,
                    Child = thumbnailImage,
                },
                new Border
                {
                    Background = Brush.Parse("#40000000"),
                    CornerRadius = new CornerRadius(6),
                },
                new Border
                {
                    Background = Brush.Parse("#90000000"),
                    CornerRadius = new CornerRadius(12),
                    Width = 24,
                    Height = 24,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new PathIcon
                    {
                        Data = FindIcon("play_regular"),
                        Foreground = Brushes.White,
                        Width = 12,
                        Height = 12,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                },
            },
        };
        // Placed in the same column as pendingImage so both previews take the same slot; only the
        // visibility bindings stop them from overlapping.
        Grid.SetColumn(pendingVideo, 0);
        pendingVideo.Bind(Visual.IsVisibleProperty, PathBinding("PendingIsVideo"));

        var pendingFileName = new TextBlock
        {
            FontSize = 13,
            Foreground = Brush.Parse("#333333"),
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 250,
        };
        pendingFileName.Bind(TextBlock.TextProperty, PathBinding("PendingFileName"));

        var pendingFile = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                new PathIcon
                {
                    Data = FindIcon("attach_regular"),
                    Foreground = Brush.Parse("#555555"),
                    Width = 18,
                    Height = 18,
                    VerticalAlignment = VerticalAlignment.Center,
                },
                pendingFileName,
            },
        };
        // Spanning two columns lets the file name use the star column as well, up to its MaxWidth
        // of 250, with trimming beyond that.
        Grid.SetColumn(pendingFile, 0);
        Grid.SetColumnSpan(pendingFile, 2);
        pendingFile.Bind(Visual.IsVisibleProperty, PathBinding("PendingIsFile"));

        var cancelAttachmentButton = new Button
        {
            VerticalAlignment = VerticalAlignment.Top,
            Width = 24,
            Height = 24,
            Padding = new Thickness(0),
            Classes = { "Transparent", "ButtonStyle" },
            Content = new PathIcon { Data = FindIcon("dismiss_regular"), Width = 14, Height = 14 },
        };
        Grid.SetColumn(cancelAttachmentButton, 2);
        // The dismiss button calls CancelImageCommand for every attachment kind, including videos
        // and files.
        cancelAttachmentButton.Bind(Button.CommandProperty, PathBinding("CancelImageCommand"));
        AutomationProperties.SetName(cancelAttachmentButton, AppResources.A11yCancelAttachment);

        // The padded, rounded outer border is shown only while HasPendingImage is true. That flag
        // hides the whole preview, whichever child flag is set.
        var pendingBorder = new Border
        {
            Background = Brush.Parse("#F0F0F0"),
            CornerRadius = new CornerRadius(8),
            Margin = new Thickness(10, 4),
            Padding = new Thickness(6),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,30"),
                Children = { pendingImage, pendingVideo, pendingFile, cancelAttachmentButton },
            },
        };
        // Row 2 is shared by this preview, the file-upload bar, the image-upload bar and the
        // download bar. Any that are visible together draw in the same cell, with later-added ones
        // on top.
        Grid.SetRow(pendingBorder, 2);
        pendingBorder.Bind(Visual.IsVisibleProperty, PathBinding("HasPendingImage"));
        return pendingBorder;
    }

    /// <summary>
    /// Creates the determinate file-upload bar in row 2, showing the file name, the progress and a
    /// cancel button.
    /// </summary>
    private Border BuildFileUploadProgress()
    {
        var uploadFileName = new TextBlock
        {
            FontSize = 12,
            Foreground = Brush.Parse("#333333"),
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        uploadFileName.Bind(TextBlock.TextProperty, PathBinding("UploadFilename"));

        // The range is 0 to 1, so UploadProgress is read as a fraction; for example, 0.25 fills a
        // quarter of the bar and 1 fills it completely.
        var uploadProgressBar = new ProgressBar
        {
            Minimum = 0,
            Maximum = 1,
            Height = 6,
            Foreground = Brush.Parse("#1A73E8"),
        };
        uploadProgressBar.Bind(RangeBase.ValueProperty, PathBinding("UploadProgress"));

        var uploadInfo = new StackPanel
        {
            Spacing = 4,
            Children = { uploadFileName, uploadProgressBar },
        };
        // The info stack takes the star column, and the 30 px column holds the cancel button.
        Grid.SetColumn(uploadInfo, 0);

        var cancelUploadButton = new Button
        {
            VerticalAlignment = VerticalAlignment.Center,
            Width = 24,
            Height = 24,
            Padding = new Thickness(0),
            Classes = { "Transparent", "ButtonStyle" },
            Content = new PathIcon { Data = FindIcon("dismiss_regular"), Width = 14, Height = 14 },
        };
        Grid.SetColumn(cancelUploadButton, 1);
        cancelUploadButton.Bind(Button.CommandProperty, PathBinding("CancelUploadCommand"));
        AutomationProperties.SetName(cancelUploadButton, AppResources.A11yCancelUpload);

        var uploadBorder = new Border
        {
            Background = Brush.Parse("#E8F0FE"),
            CornerRadius = new CornerRadius(8),
            Margin = new Thickness(10, 4),
            Padding = new Thickness(8, 6),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,30"),
                Children = { uploadInfo, cancelUploadButton },
            },
        };
        Grid.SetRow(uploadBorder, 2);
        // Shown only while IsFileUploading is true.
        uploadBorder.Bind(Visual.IsVisibleProperty, PathBinding("IsFileUploading"));
        return uploadBorder;
    }

    /// <summary>
    /// Creates the image-upload bar in row 2. It has fixed text and an indeterminate bar, so no
    /// progress value or file name is bound.
    /// </summary>
    private Border BuildImageUploadProgress()
    {
        var imageUploadBorder = new Border
        {
            Background = Brush.Parse("#E8F0FE"),
            CornerRadius = new CornerRadius(8),
            Margin = new Thickness(10, 4),
            Padding = new Thickness(8, 6),
            Child = new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new TextBlock
                    {
                        Text = "Uploading...",
                        FontSize = 12,
                        Foreground = Brush.Parse("#333333"),
                    },
                    new ProgressBar
                    {
                        IsIndeterminate = true,
                        Height = 6,
                        Foreground = Brush.Parse("#1A73E8"),
                    },
                },
            },
        };
        Grid.SetRow(imageUploadBorder, 2);
        // Shown only while IsUploadingImage is true, independently of the file-upload bar.
        imageUploadBorder.Bind(Visual.IsVisibleProperty, PathBinding("IsUploadingImage"));
        return imageUploadBorder;
    }

    /// <summary>
    /// Creates the file-download bar in row 2, with the file name and an indeterminate bar; no
    /// progress value is bound.
    /// </summary>
    private Border BuildDownloadProgress()
    {
        var downloadFileName = new TextBlock
        {
            FontSize = 12,
            Foreground = Brush.Parse("#333333"),
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        // DownloadFilename and IsDownloadingFile also drive the download banner inside the
        // full-image overlay, so both show the same download.
        downloadFileName.Bind(TextBlock.TextProperty, PathBinding("DownloadFilename"));

        var downloadBorder = new Border
        {
            Background = Brush.Parse("#E8F5E9"),
            CornerRadius = new CornerRadius(8),
            Margin = new Thickness(10, 4),
            Padding = new Thickness(8, 6),
            Child = new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 6,
                        Children =
                        {
                            new PathIcon
                            {
                                Data = FindIcon("arrow_download_regular"),
                                Width = 14,
                                Height = 14,
                                Foreground = Brush.Parse("#2E7D32"),
                            },
                            downloadFileName,
                        },
                    },
                    new ProgressBar
                    {
                        IsIndeterminate = true,
                        Height = 4,
                        Foreground = Brush.Parse("#4CAF50"),
                    },
                },
            },
        };
        Grid.SetRow(downloadBorder, 2);
        downloadBorder.Bind(Visual.IsVisibleProperty, PathBinding("IsDownloadingFile"));
        return downloadBorder;
    }

    /// <summary>
    /// Creates the typing indicator in row 3, an Auto row that collapses to nothing while the text
    /// is hidden.
    /// </summary>
    private TextBlock BuildStatusText()
    {
        var statusText = new TextBlock
        {
            FontStyle = FontStyle.Italic,
            Foreground = Brush.Parse("#808080"),
            FontSize = 12,
            Margin = new Thickness(10, 2),
        };
        Grid.SetRow(statusText, 3);
        statusText.Bind(TextBlock.TextProperty, PathBinding("TypingIndicatorText"));
        // The text stays bound even while hidden; it is shown only when IsRemoteTyping is true.
        statusText.Bind(Visual.IsVisibleProperty, PathBinding("IsRemoteTyping"));
        return statusText;
    }

    /// <summary>
    /// Creates the input bar in row 4, a fixed 40 px row. Its columns are 40, 35, star and 40, so
    /// only the text box grows with the width. It also assigns MessageText.
    /// </summary>
    private Grid BuildInputBar()
    {
        var attachButton = new Button
        {
            Classes = { "Transparent", "ButtonStyle", "Size35" },
            Content = new PathIcon { Data = FindIcon("attach_regular"), Classes = { "Coloured" } },
        };
        Grid.SetColumn(attachButton, 0);
        // The attach button runs AttachImageCommand, the command that produces the pending
        // attachment shown in row 2.
        attachButton.Bind(Button.CommandProperty, PathBinding("AttachImageCommand"));
        AutomationProperties.SetName(attachButton, AppResources.A11yAttachFile);

        var emojiPicker = new EmojiPicker();
        emojiPicker.Bind(EmojiPicker.EmojiCommandProperty, PathBinding("InsertEmojiCommand"));

        // The emoji picker opens in a flyout anchored to the button's top edge and aligned left,
        // so it opens upward from the input bar.
        var emojiButton = new Button
        {
            Classes = { "Transparent", "ButtonStyle", "Size35" },
            Flyout = new Flyout
            {
                Placement = PlacementMode.TopEdgeAlignedLeft,
                Content = emojiPicker,
            },
            Content = new PathIcon { Data = FindIcon("emoji_regular"), Classes = { "Coloured" } },
        };
        Grid.SetColumn(emojiButton, 1);
        AutomationProperties.SetName(emojiButton, AppResources.A11yOpenEmojiPicker);

        // MaxHeight 30 caps the box at one line height within the 40 px row.
        MessageText = new TextBox
        {
            Watermark = AppResources.TypeMessage,
            MaxHeight = 30,
            Classes = { "DGrayTextBoxStyle" },
        };
        Grid.SetColumn(MessageText, 2);
        // The text box is bound to PendingMessageText, so the view model can read or clear the
        // draft.
        MessageText.Bind(TextBox.TextProperty, PathBinding("PendingMessageText"));
        // MessageText_OnKeyDown is attached to the direct and bubble routes, not the tunnel route,
        // so it only sees key events as they reach or rise through the text box.
        MessageText.AddHandler(InputElement.KeyDownEvent, MessageText_OnKeyDown, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        var sendButton = new Button
        {
            CornerRadius = new CornerRadius(20),
            Classes = { "Transparent", "ButtonStyle", "Size35" },
            Content = new PathIcon { Data = FindIcon("send_regular"), Classes = { "Coloured" } },
        };
        Grid.SetColumn(sendButton, 3);
        sendButton.Bind(Button.CommandProperty, PathBinding("SendCommand"));
        // The command parameter is bound straight to the text box's Text, so SendCommand receives
        // whatever is typed at the moment of the click.
        sendButton.Bind(Button.CommandParameterProperty, new ReflectionBinding { Path = "Text", Source = MessageText });
        AutomationProperties.SetName(sendButton, AppResources.A11ySendMessage);

        var inputGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("40,35,*,40"),
            Children = { attachButton, emojiButton, MessageText, sendButton },
        };
        Grid.SetRow(inputGrid, 4);
        return inputGrid;
    }

    /// <summary>
    /// Creates the full-image viewer. Its rows are Auto, star and Auto: a toolbar with save and
    /// close buttons, the image scaled to fit, and a download banner at the bottom.
    /// </summary>
    private Border BuildFullImageOverlay()
    {
        var saveImageButton = new Button
        {
            Width = 40,
            Height = 40,
            Classes = { "Transparent", "ButtonStyle" },
            Content = new PathIcon
            {
                Data = FindIcon("arrow_download_regular"),
                Foreground = Brushes.White,
                Width = 20,
                Height = 20,
            },
        };
        saveImageButton.Bind(Button.CommandProperty, PathBinding("SaveImageCommand"));
        ToolTip.SetTip(saveImageButton, "Download");
        AutomationProperties.SetName(saveImageButton, AppResources.A11yDownload);

        var closeImageButton = new Button
        {
            Width = 40,
            Height = 40,
            Classes = { "Transparent", "ButtonStyle" },
            Content = new PathIcon
            {
                Data = FindIcon("dismiss_regular"),
                Foreground = Brushes.White,
                Width = 20,
                Height = 20,
            },
        };
        closeImageButton.Bind(Button.CommandProperty, PathBinding("CloseFullImageCommand"));
        AutomationProperties.SetName(closeImageButton, AppResources.A11yClose);

        var imageToolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 4,
            Margin = new Thickness(10),
            Children = { saveImageButton, closeImageButton },
        };
        Grid.SetRow(imageToolbar, 0);

        var fullImage = new Image
        {
            Stretch = Stretch.Uniform,
            Margin = new Thickness(10),
        };
        Grid.SetRow(fullImage, 1);
        // The image reuses UrlToBitmapConverter, the same converter as the pending preview, but
        // reads FullImageUrl.
        fullImage.Bind(Image.SourceProperty, new ReflectionBinding { Path = "FullImageUrl", Converter = ValueConverter("UrlToBitmapConverter") });

        var downloadFileName = new TextBlock
        {
            FontSize = 13,
            Foreground = Brush.Parse("#333333"),
        };
        downloadFileName.Bind(TextBlock.TextProperty, PathBinding("DownloadFilename"));

        // This banner repeats the bottom download bar so that download progress stays visible
        // while the overlay covers the main grid.
        var downloadBorder = new Border
        {
            Background = Brush.Parse("#E8F5E9"),
            CornerRadius = new CornerRadius(8),
            Margin = new Thickness(20, 8),
            Padding = new Thickness(10, 8),
            HorizontalAlignment = HorizontalAlignment.Center,
            Child = new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 6,
                        Children =
                        {
                            new PathIcon
                            {
                                Data = FindIcon("arrow_download_regular"),
                                Width = 14,
                                Height = 14,
                                Foreground = Brush.Parse("#2E7D32"),
                            },
                            downloadFileName,
                        },
                    },
                    new ProgressBar
                    {
                        IsIndeterminate = true,
                        Height = 4,
                        Foreground = Brush.Parse("#4CAF50"),
                    },
                },
            },
        };
        Grid.SetRow(downloadBorder, 2);
        downloadBorder.Bind(Visual.IsVisibleProperty, PathBinding("IsDownloadingFile"));

        // The alpha of E0 out of FF makes the backdrop mostly opaque. ZIndex 100 lifts the overlay
        // above the grid in the shared root Panel, and it is shown only while HasFullImage is
        // true.
        var fullImageOverlay = new Border
        {
            Background = Brush.Parse("#E0000000"),
            ZIndex = 100,
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*,Auto"),
                Children = { imageToolbar, fullImage, downloadBorder },
            },
        };
        fullImageOverlay.Bind(Visual.IsVisibleProperty, PathBinding("HasFullImage"));
        return fullImageOverlay;
    }

    /// <summary>
    /// Creates the video viewer: a close toolbar above a FileVideoView that fills the rest. It also
    /// assigns VideoPlayer.
    /// </summary>
    private Border BuildVideoOverlay()
    {
        var closeVideoButton = new Button
        {
            Width = 40,
            Height = 40,
            Classes = { "Transparent", "ButtonStyle" },
            Content = new PathIcon
            {
                Data = FindIcon("dismiss_regular"),
                Foreground = Brushes.White,
                Width = 20,
                Height = 20,
            },
        };
        closeVideoButton.Bind(Button.CommandProperty, PathBinding("CloseVideoCommand"));
        AutomationProperties.SetName(closeVideoButton, AppResources.A11yClose);

        var videoToolbar = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 4,
            Margin = new Thickness(10),
            Children = { closeVideoButton },
        };
        Grid.SetRow(videoToolbar, 0);

        // The player gets no bindings here, so its content must be set from elsewhere through the
        // VideoPlayer field.
        VideoPlayer = new FileVideoView { Margin = new Thickness(10) };
        Grid.SetRow(VideoPlayer, 1);

        // ZIndex 200 puts this overlay above the image overlay's 100, so if both flags are true
        // the video covers the image.
        var videoOverlay = new Border
        {
            Background = Brush.Parse("#F0000000"),
            ZIndex = 200,
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                Children = { videoToolbar, VideoPlayer },
            },
        };
        // Shown only while IsVideoPlaying is true; CloseVideoCommand on the close button is the
        // way out of it.
        videoOverlay.Bind(Visual.IsVisibleProperty, PathBinding("IsVideoPlaying"));
        return videoOverlay;
    }

    /// <summary>
    /// Creates a reflection binding with no source, so the path is resolved at runtime against the
    /// control's DataContext rather than checked when the code is built.
    /// </summary>
    private static ReflectionBinding PathBinding(string path) => new ReflectionBinding { Path = path };

    /// <summary>
    /// Looks the key up in the application's resources. It returns null when there is no current
    /// Application, when the key is not found, or when the resource is not a Geometry, and the icon
    /// then draws nothing.
    /// </summary>
    private static Geometry? FindIcon(string key) => Application.Current?.FindResource(key) as Geometry;

    /// <summary>
    /// Reads only this control's own Resources, so only the keys added at the start of
    /// InitializeComponent work here. An entry that is not an IValueConverter yields null, and the
    /// binding then runs without a converter.
    /// </summary>
    private IValueConverter? ValueConverter(string key) => Resources[key] as IValueConverter;
}
