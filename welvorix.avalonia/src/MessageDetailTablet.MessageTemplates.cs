/*
 * Builds, in code, the row controls that the tablet message view shows for each message. An
 * incoming row is a three-column grid: an avatar, then a vertical stack holding the sender name, a
 * bubble (image, video or file attachment, and text), reaction chips and a time label. An outgoing
 * row reuses that same tree and adjusts it by child index, so the order in which the incoming
 * builder adds children is a contract between the two methods. Message data reaches the controls
 * through reflection bindings on each item's data context, while commands come from the data
 * context of the enclosing ListBox.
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
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using Avalonia.Styling;

using welvorix.avalonia.Resources.Languages;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// MessageDetailTablet view
/// </summary>
public partial class MessageDetailTablet : UserControl
{
	/// <summary>
	/// Builds the layout of an incoming message: avatar, sender name, bubble, reactions and time
	/// </summary>
	private Control BuildIncomingMessageTemplate()
	{
		// With a row 540 px wide, the 40 px avatar column leaves 500 px, which the 4* and 1*
		// columns split as 400 and 100. The MaxWidth of 700 keeps the content column from growing
		// past that on wide screens.
		var root = new Grid
		{
			Margin = new Thickness(0, 10, 0, 10),
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(40, GridUnitType.Pixel)),
				new ColumnDefinition(new GridLength(4, GridUnitType.Star)) { MaxWidth = 700 },
				new ColumnDefinition(new GridLength(1, GridUnitType.Star))
			}
		};

		// Image size 40 with radius 20 makes the avatar round. It sits at the bottom of the row,
		// raised 20 px from the bottom edge.
		var avatar = new AvatarView
		{
			AvatarFontSize = 20,
			AvatarImageRadius = new CornerRadius(20),
			AvatarImageSize = 40,
			AvatarLabelMargin = new Thickness(0),
			AvatarPathIconMargin = new Thickness(0),
			AvatarPathIconSize = 25,
			VerticalAlignment = VerticalAlignment.Bottom,
			Margin = new Thickness(0, 0, 0, 20)
		};
		avatar.Bind(AvatarView.AvatarNameProperty, new ReflectionBinding("MsgSummary.Name") { Converter = GetConverter("AvatarInitialsTextConverter") });
		// The same MessageNumbersList value feeds the image, the icon and the three visibility
		// bindings below.
		avatar.Bind(AvatarView.AvatarImageProperty, new ReflectionBinding("MsgSummary.MessageNumbersList") { Converter = GetConverter("MessageListToImageConverter"), Mode = BindingMode.OneWay });
		avatar.Bind(AvatarView.AvatarPathIconDataProperty, new ReflectionBinding("MsgSummary.MessageNumbersList") { Converter = GetConverter("MessageIconConverter") });
		// The three visibility bindings share one converter and differ only in ConverterParameter
		// ("Label", "Image", "PathIcon"), so the converter alone decides which avatar form shows.
		avatar.Bind(AvatarView.AvatarLabelVisibilityProperty, new ReflectionBinding("MsgSummary.MessageNumbersList") { Converter = GetConverter("MessageListImageVisibilityConverter"), ConverterParameter = "Label" });
		avatar.Bind(AvatarView.AvatarImageVisibilityProperty, new ReflectionBinding("MsgSummary.MessageNumbersList") { Converter = GetConverter("MessageListImageVisibilityConverter"), ConverterParameter = "Image" });
		avatar.Bind(AvatarView.AvatarPathIconVisibilityProperty, new ReflectionBinding("MsgSummary.MessageNumbersList") { Converter = GetConverter("MessageListImageVisibilityConverter"), ConverterParameter = "PathIcon" });
		// Set once at build time rather than bound, so the clip geometry found at this moment is
		// the one kept.
		avatar.SetValue(AvatarView.AvatarClipGeometryProperty, this.FindResource("ClipGeometry"));
		// The avatar must stay Children[0], because BuildOutgoingMessage hides it by that index.
		Grid.SetColumn(avatar, 0);
		root.Children.Add(avatar);

		var content = new StackPanel
		{
			Spacing = 5,
			Margin = new Thickness(10, 0, 0, 0),
			Orientation = Orientation.Vertical
		};
		// The content stack must stay Children[1], because BuildOutgoingMessage casts that index
		// to StackPanel.
		Grid.SetColumn(content, 1);
		root.Children.Add(content);

		var senderName = new TextBlock
		{
			FontWeight = FontWeight.Bold,
			FontSize = 12,
			Margin = new Thickness(5, 0, 0, 0)
		};
		senderName.Classes.Add("DBodyTextStyle");
		senderName.Bind(TextBlock.TextProperty, new ReflectionBinding("RemoteUser"));
		// The sender name shows only in group chats.
		senderName.Bind(Visual.IsVisibleProperty, new ReflectionBinding("MsgSummary.IsGroupChat"));
		content.Children.Add(senderName);

		// The square bottom-left corner forms the bubble's tail toward the avatar. The bubble must
		// be content child 1, right after senderName, because BuildOutgoingMessage casts that
		// index to Border to flip the tail.
		var bubble = new Border
		{
			Background = new ImmutableSolidColorBrush(0xFFDCDCDC),
			BorderThickness = new Thickness(1),
			Padding = new Thickness(5),
			CornerRadius = new CornerRadius(15, 15, 15, 0),
			HorizontalAlignment = HorizontalAlignment.Left
		};
		var emojiPicker = new EmojiPicker();
		// The picker's command resolves on the list's data context, not on the message item.
		emojiPicker.Bind(EmojiPicker.EmojiCommandProperty, CreateListBoxCommandBinding("ReactToMessageCommand"));
		FlyoutBase.SetAttachedFlyout(bubble, new Flyout { Placement = PlacementMode.Left, Content = emojiPicker });
		content.Children.Add(bubble);

		var bubbleContent = new StackPanel();
		bubble.Child = bubbleContent;

		var imageButton = new Button
		{
			Padding = new Thickness(0),
			Margin = new Thickness(5)
		};
		imageButton.Classes.Add("Transparent");
		// The button shows the ThumbnailUrl image but passes the full ImageUrl to
		// ViewFullImageCommand.
		imageButton.Bind(Visual.IsVisibleProperty, new ReflectionBinding("ImageUrl") { Converter = GetConverter("NotNullToVisibilityConverter") });
		imageButton.Bind(Button.CommandProperty, CreateListBoxCommandBinding("ViewFullImageCommand"));
		imageButton.Bind(Button.CommandParameterProperty, new ReflectionBinding("ImageUrl"));
		AutomationProperties.SetName(imageButton, AppResources.A11yViewImage);
		var thumbnail = new Image
		{
			MaxWidth = 120,
			MaxHeight = 120,
			Stretch = Stretch.Uniform
		};
		thumbnail.Bind(Image.SourceProperty, new ReflectionBinding("ThumbnailUrl") { Converter = GetConverter("UrlToBitmapConverter") });
		imageButton.Content = thumbnail;
		bubbleContent.Children.Add(imageButton);

		var filePanel = new StackPanel();
		// One visibility binding on FileUrl hides both the video and the file button together when
		// there is no file.
		filePanel.Bind(Visual.IsVisibleProperty, new ReflectionBinding("FileUrl") { Converter = GetConverter("NotNullToVisibilityConverter") });
		bubbleContent.Children.Add(filePanel);

		var videoButton = new Button
		{
			Padding = new Thickness(0),
			Margin = new Thickness(5),
			Cursor = new Cursor(StandardCursorType.Hand)
		};
		videoButton.Classes.Add("Transparent");
		videoButton.Bind(Button.CommandProperty, CreateListBoxCommandBinding("PlayVideoCommand"));
		videoButton.Bind(Button.CommandParameterProperty, new ReflectionBinding("FileUrl"));
		AutomationProperties.SetName(videoButton, AppResources.A11yPlayVideo);
		// The video and file buttons get the same four inputs. Only the null versus "Invert"
		// parameter differs, so the converter makes one of them visible and the other hidden.
		videoButton.Bind(Visual.IsVisibleProperty, CreateIsVideoBinding(null));
		filePanel.Children.Add(videoButton);

		// A fixed 200x140 preview whose grid children stack in the order added: the framed
		// thumbnail, a translucent dark overlay, then the play circle on top.
		var videoPreview = new Grid
		{
			Width = 200,
			Height = 140
		};
		videoButton.Content = videoPreview;

		// ClipToBounds crops the UniformToFill thumbnail to the rounded 12 px frame.
		var videoFrame = new Border
		{
			Background = new ImmutableSolidColorBrush(0xFF1A1A1A),
			CornerRadius = new CornerRadius(12),
			ClipToBounds = true
		};
		var videoThumbnail = new Image { Stretch = Stretch.UniformToFill };
		videoThumbnail.Bind(Image.SourceProperty, new ReflectionBinding("FileUrl") { Converter = GetConverter("VideoThumbnailConverter") });
		videoFrame.Child = videoThumbnail;
		videoPreview.Children.Add(videoFrame);

		videoPreview.Children.Add(new Border
		{
			Background = new ImmutableSolidColorBrush(0x40000000),
			CornerRadius = new CornerRadius(12)
		});

		// A 40x40 border with radius 20 renders as a circle. If the "play_regular" resource is
		// missing or is not a Geometry, the icon gets null data.
		var playCircle = new Border
		{
			Background = new ImmutableSolidColorBrush(0x90000000),
			CornerRadius = new CornerRadius(20),
			Width = 40,
			Height = 40,
			HorizontalAlignment = HorizontalAlignment.Center,
			VerticalAlignment = VerticalAlignment.Center,
			Child = new PathIcon
			{
				Data = this.FindResource("play_regular") as Geometry,
				Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF),
				Width = 20,
				Height = 20,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center
			}
		};
		videoPreview.Children.Add(playCircle);

		// Alpha 00 in these colors makes the background and border fully transparent.
		var fileButton = new Button
		{
			Background = new ImmutableSolidColorBrush(0x00FFFFFF),
			BorderBrush = new ImmutableSolidColorBrush(0x00FFFFFF),
			BorderThickness = new Thickness(0),
			Padding = new Thickness(5),
			Margin = new Thickness(5),
			Cursor = new Cursor(StandardCursorType.Hand)
		};
		fileButton.Bind(Button.CommandProperty, CreateListBoxCommandBinding("OpenFileCommand"));
		fileButton.Bind(Button.CommandParameterProperty, new ReflectionBinding("FileUrl"));
		AutomationProperties.SetName(fileButton, AppResources.A11yOpenFile);
		fileButton.Bind(Visual.IsVisibleProperty, CreateIsVideoBinding("Invert"));
		// The theme can colour the content presenter on hover and press; these two styles keep it
		// transparent in those states.
		fileButton.Styles.Add(CreateTransparentPresenterStyle(":pointerover"));
		fileButton.Styles.Add(CreateTransparentPresenterStyle(":pressed"));
		filePanel.Children.Add(fileButton);

		var fileInfo = new StackPanel
		{
			Orientation = Orientation.Horizontal,
			Spacing = 8
		};
		fileButton.Content = fileInfo;

		var fileIcon = new PathIcon
		{
			Foreground = new ImmutableSolidColorBrush(0xFF555555),
			Width = 18,
			Height = 18,
			VerticalAlignment = VerticalAlignment.Center
		};
		fileIcon.Bind(PathIcon.DataProperty, new ReflectionBinding("FileUrl") { Converter = GetConverter("FileIconConverter") });
		fileInfo.Children.Add(fileIcon);

		// Long file names are cut with an ellipsis at 180 px.
		var fileName = new TextBlock
		{
			FontWeight = FontWeight.SemiBold,
			TextTrimming = TextTrimming.CharacterEllipsis,
			MaxWidth = 180
		};
		fileName.Classes.Add("DBodyTextStyle");
		fileName.Bind(TextBlock.TextProperty, new ReflectionBinding("FileName"));
		fileInfo.Children.Add(fileName);

		// SelectableTextBlock lets the user select and copy the text; it is hidden when Text is
		// null, so image-only bubbles show no empty line.
		var messageText = new SelectableTextBlock
		{
			TextWrapping = TextWrapping.Wrap,
			Padding = new Thickness(5)
		};
		messageText.Classes.Add("DBodyTextStyle");
		messageText.Bind(TextBlock.TextProperty, new ReflectionBinding("Text"));
		messageText.Bind(Visual.IsVisibleProperty, new ReflectionBinding("Text") { Converter = GetConverter("NotNullToVisibilityConverter") });
		bubbleContent.Children.Add(messageText);

		// The -3 top margin pulls the reaction chips up against the bubble.
		var reactions = new ItemsControl
		{
			HorizontalAlignment = HorizontalAlignment.Left,
			Margin = new Thickness(0, -3, 0, 0),
			ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)TemplateBuilders.BuildItemsPanel(null)),
			ItemTemplate = new FuncDataTemplate<MessageReaction>((_, _) => (Control)TemplateBuilders.BuildItemChip(null))
		};
		reactions.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("Reactions"));
		// Visibility follows Reactions.Count, so the row hides when there are no reactions.
		reactions.Bind(Visual.IsVisibleProperty, new ReflectionBinding("Reactions.Count") { Converter = GetConverter("CollectionCountToVisibilityConverter") });
		content.Children.Add(reactions);

		var time = new Label();
		time.Bind(ContentControl.ContentProperty, new ReflectionBinding("Date") { Converter = GetConverter("DateToShortTimeStringConverter") });
		time.Classes.Add("DSecondaryTextStyle");
		content.Children.Add(time);

		return root;
	}

	/// <summary>
	/// Outgoing messages use the incoming layout mirrored: no avatar, bubble and time on the right.
	/// </summary>
	private Control BuildOutgoingMessage()
	{
		// Builds the full incoming tree first, then adjusts it by index, so it depends on the
		// child order set there.
		var root = (Grid)BuildIncomingMessageTemplate();
		// The avatar is only hidden, not removed, so the indices used below stay valid.
		root.Children[0].IsVisible = false;
		// Column 0 becomes the filler and column 2 collapses, which pushes the content right. With
		// 540 px, 1* and 4* now split it as 108 and 432.
		root.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
		root.ColumnDefinitions[2].Width = new GridLength(0);
		var content = (StackPanel)root.Children[1];
		// Right-aligns every child of the content stack: sender name, bubble, reactions and time.
		foreach (var child in content.Children)
			child.HorizontalAlignment = HorizontalAlignment.Right;
		((Border)content.Children[1]).CornerRadius = new CornerRadius(15, 15, 0, 15);
		return root;
	}

	/// <summary>
	/// File offer rows come from MessageDetail's shared template, built with this control.
	/// </summary>
	private Control BuildFileOfferMessage() => MessageDetail.CreateFileRequestTemplate(this);

	private Control BuildStatusMessage() => MessageDetail.CreateStatusTemplate();

	/// <summary>
	/// Looks up a value converter from the resources
	/// </summary>
	private IValueConverter? GetConverter(string key) => this.FindResource(key) as IValueConverter;

	/// <summary>
	/// Binds to a command on the data context of the enclosing list box
	/// </summary>
	private static ReflectionBinding CreateListBoxCommandBinding(string command) => new ReflectionBinding("DataContext." + command)
	{
		RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ListBox) }
	};

	/// <summary>
	/// Creates the binding that tells whether the attachment is a video
	/// </summary>
	private MultiBinding CreateIsVideoBinding(object? parameter) => new MultiBinding
	{
		Converter = this.FindResource("IsVideoMultiConverter") as IMultiValueConverter,
		ConverterParameter = parameter,
		Bindings =
		{
			new ReflectionBinding("ImageMimeType"),
			new ReflectionBinding("FileName"),
			new ReflectionBinding("FileUrl"),
			new ReflectionBinding("EncryptionKey")
		}
	};

	/// <summary>
	/// Keeps the button's content presenter transparent in the given state
	/// </summary>
	private static Style CreateTransparentPresenterStyle(string pseudoClass) =>
		new Style(x => x.OfType<Button>().Class(pseudoClass).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
		{
			Setters =
			{
				new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF))
			}
		};
}
