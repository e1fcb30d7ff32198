/*
 * Builds the visual tree for one received chat message: a two-column grid with an avatar on the
 * left and, on the right, a vertical stack holding the sender name, a message bubble (image, video
 * or file attachment, and text), a reactions row and a timestamp. Build_18 creates every control
 * in order and wires it up through four helpers. Compiled makes typed bindings from property
 * paths, and Reflect makes string-path bindings. Some Reflect paths climb to the enclosing ListBox
 * to reach view-model commands. VideoBinding feeds four message fields to one multi-value
 * converter that chooses between the video and file buttons. All helpers look up converters and
 * resources through one shared context.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using welvorix.core;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia
{
    public partial class MessageDetail : UserControl
    {
        private partial class XamlClosure_60
        {
            /// <summary>
            /// Returns the finished root Grid as object. Every binding, converter and resource
            /// below is resolved against the single context made from serviceProvider. The
            /// reactions panel and item template capture that same context, so controls they build
            /// later resolve resources through it too.
            /// </summary>
            public static object Build_18(IServiceProvider serviceProvider)
            {
                // This context is the only one passed to Resource, Compiled, Reflect and
                // VideoBinding, and the lambdas near the end of the method capture it.
                IServiceProvider context = CreateContext(serviceProvider);

                Grid root = new Grid();
                ((System.ComponentModel.ISupportInitialize)root).BeginInit();
                root.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                // The first column is fixed at 60 pixels, which fits the 50-pixel avatar image.
                // The star column takes the rest: with 400 pixels available, the content column
                // gets 340.
                root.ColumnDefinitions.Add(new ColumnDefinition(60, GridUnitType.Pixel));
                root.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));

                AvatarView avatarView = new AvatarView();
                root.Children.Add(avatarView);
                avatarView.AvatarFontSize = 22.0;
                // Takes the two-step path enn then enq and runs the result through
                // AvatarInitialsTextConverter to produce the text the avatar shows.
                avatarView.Bind(AvatarView.AvatarNameProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.enq()), "AvatarInitialsTextConverter"));
                avatarView.AvatarImageRadius = new CornerRadius(25.0);
                // This is the only binding in the method that sets a mode explicitly; every other
                // Compiled call leaves the binding's default mode.
                avatarView.Bind(AvatarView.AvatarImageProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.ent()), "MessageListToImageConverter", mode: BindingMode.OneWay));
                avatarView.AvatarImageSize = 50.0;
                avatarView.AvatarLabelMargin = new Thickness(0.0);
                avatarView.AvatarPathIconMargin = new Thickness(0.0);
                avatarView.Bind(AvatarView.AvatarPathIconDataProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.ent()), "MessageIconConverter"));
                avatarView.AvatarPathIconSize = 25.0;
                avatarView.SetValue(AvatarView.AvatarClipGeometryProperty, Resource(context, "ClipGeometry"));
                // The three visibility bindings share one path and one converter and differ only
                // in the parameter "Label", "Image" or "PathIcon". The converter therefore
                // decides, from the same value, which part of the avatar is shown.
                avatarView.Bind(AvatarView.AvatarLabelVisibilityProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.ent()), "MessageListImageVisibilityConverter", "Label"));
                avatarView.Bind(AvatarView.AvatarImageVisibilityProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.ent()), "MessageListImageVisibilityConverter", "Image"));
                avatarView.Bind(AvatarView.AvatarPathIconVisibilityProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.ent()), "MessageListImageVisibilityConverter", "PathIcon"));
                // Bottom alignment with a 20-pixel bottom margin places the avatar at the foot of
                // the row, lifted 20 pixels above its bottom edge.
                Grid.SetColumn(avatarView, 0);
                avatarView.VerticalAlignment = VerticalAlignment.Bottom;
                avatarView.Margin = new Thickness(0.0, 0.0, 0.0, 20.0);

                StackPanel contentPanel = new StackPanel();
                root.Children.Add(contentPanel);
                Grid.SetColumn(contentPanel, 1);
                contentPanel.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
                // The panel's spacing and orientation come from styles that select these class
                // names, not from properties set here.
                contentPanel.Classes.Add("Spacing5");
                contentPanel.Classes.Add("Vertical");

                TextBlock senderText = new TextBlock();
                contentPanel.Children.Add(senderText);
                // A single-step path, so the sender text reads enw directly from the data context.
                // Its visibility below comes from a separate two-step path.
                senderText.Bind(TextBlock.TextProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enw())));
                senderText.Classes.Add("MBodyTextStyle");
                senderText.FontWeight = FontWeight.Bold;
                senderText.FontSize = 13.0;
                senderText.Bind(Visual.IsVisibleProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.enn(), CompiledAvaloniaXaml.XamlIlHelpers.enz())));
                senderText.Margin = new Thickness(5.0, 0.0, 0.0, 0.0);

                StackPanel bubbleRow = new StackPanel();
                contentPanel.Children.Add(bubbleRow);
                bubbleRow.Orientation = Orientation.Horizontal;
                bubbleRow.Spacing = 4.0;

                Border bubble = new Border();
                bubbleRow.Children.Add(bubble);
                // The brush colour is given as a packed ARGB uint, as are all the
                // ImmutableSolidColorBrush values below.
                bubble.Background = new ImmutableSolidColorBrush(4292664540u);
                bubble.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
                bubble.Padding = new Thickness(5.0, 5.0, 5.0, 5.0);
                // CornerRadius takes top-left, top-right, bottom-right and bottom-left in that
                // order. The bubble is therefore rounded on three corners and square at the
                // bottom-left, next to the avatar column.
                bubble.CornerRadius = new CornerRadius(15.0, 15.0, 15.0, 0.0);
                bubble.HorizontalAlignment = HorizontalAlignment.Left;
                // Caps the bubble at 280 pixels wide, so long text wraps inside it through the
                // Wrap class on the message text.
                bubble.MaxWidth = 280.0;

                EmojiPicker emojiPicker = new EmojiPicker();
                // The $parent[ListBox] path walks up to the nearest ListBox ancestor and reads its
                // DataContext. The command therefore comes from the list's context, while relative
                // paths such as ImageUrl read the message's own context.
                emojiPicker.Bind(EmojiPicker.EmojiCommandProperty,
                    Reflect(context, "$parent[ListBox].DataContext.ReactToMessageCommand"));
                Flyout flyout = new Flyout
                {
                    Placement = PlacementMode.Top,
                    Content = emojiPicker
                };
                // Setting an attached flyout only registers it; it opens when
                // FlyoutBase.ShowAttachedFlyout is called for the bubble, and it appears above the
                // bubble.
                FlyoutBase.SetAttachedFlyout(bubble, flyout);

                StackPanel bubbleContent = new StackPanel();
                bubble.Child = bubbleContent;

                // The bubble stacks image, file panel and text in that order. Each part hides
                // itself based on its own field, so a message can show any combination of them.
                Button imageButton = new Button();
                bubbleContent.Children.Add(imageButton);
                imageButton.Classes.Add("Transparent");
                imageButton.Padding = new Thickness(0.0, 0.0, 0.0, 0.0);
                imageButton.Margin = new Thickness(5.0, 5.0, 5.0, 5.0);
                imageButton.Bind(Visual.IsVisibleProperty, Reflect(context, "ImageUrl", "NotNullToVisibilityConverter"));
                imageButton.Bind(Button.CommandProperty,
                    Reflect(context, "$parent[ListBox].((vm:MessageDetailViewModel)DataContext).ViewFullImageCommand"));
                imageButton.Bind(Button.CommandParameterProperty, Reflect(context, "ImageUrl"));
                // Gives screen readers a localized name for a button whose only content is an
                // image.
                AutomationProperties.SetName(imageButton, AppResources.A11yViewImage);

                Image thumbnail = new Image();
                imageButton.Content = thumbnail;
                // The preview is loaded from ThumbnailUrl, while the command parameter above is
                // ImageUrl, so the small and full images can come from different addresses.
                thumbnail.Bind(Image.SourceProperty, Reflect(context, "ThumbnailUrl", "UrlToBitmapConverter"));
                thumbnail.MaxWidth = 120.0;
                thumbnail.MaxHeight = 120.0;
                thumbnail.Stretch = Stretch.Uniform;

                StackPanel filePanel = new StackPanel();
                bubbleContent.Children.Add(filePanel);
                // The whole attachment area hides when FileUrl is null. Inside it, the video
                // button and the file button both use VideoBinding, and only the file button
                // passes "Invert". The converter's handling of that parameter decides which of the
                // two shows for the same inputs.
                filePanel.Bind(Visual.IsVisibleProperty, Reflect(context, "FileUrl", "NotNullToVisibilityConverter"));

                Button videoButton = new Button();
                filePanel.Children.Add(videoButton);
                videoButton.Classes.Add("Transparent");
                videoButton.Padding = new Thickness(0.0, 0.0, 0.0, 0.0);
                videoButton.Margin = new Thickness(5.0, 5.0, 5.0, 5.0);
                videoButton.Cursor = new Cursor(StandardCursorType.Hand);
                videoButton.Bind(Button.CommandProperty,
                    Reflect(context, "$parent[ListBox].((vm:MessageDetailViewModel)DataContext).PlayVideoCommand"));
                videoButton.Bind(Button.CommandParameterProperty, Reflect(context, "FileUrl"));
                AutomationProperties.SetName(videoButton, AppResources.A11yPlayVideo);
                videoButton.Bind(Visual.IsVisibleProperty, VideoBinding(context, null));

                // The three children share the grid's single cell, and each later child is drawn
                // over the earlier ones: thumbnail, then shade, then play badge.
                Grid videoGrid = new Grid();
                videoButton.Content = videoGrid;
                videoGrid.Width = 200.0;
                videoGrid.Height = 140.0;

                Border thumbnailBorder = new Border();
                videoGrid.Children.Add(thumbnailBorder);
                thumbnailBorder.Background = new ImmutableSolidColorBrush(4279900698u);
                thumbnailBorder.CornerRadius = new CornerRadius(12.0, 12.0, 12.0, 12.0);
                // Keeps the UniformToFill image, which can be larger than the 200 by 140 area,
                // from drawing outside this border.
                thumbnailBorder.ClipToBounds = true;

                Image videoThumbnail = new Image();
                thumbnailBorder.Child = videoThumbnail;
                videoThumbnail.Bind(Image.SourceProperty, Reflect(context, "FileUrl", "VideoThumbnailConverter"));
                // UniformToFill scales the image to cover the whole area while keeping its aspect
                // ratio. For example, a 400 by 400 frame scales to 200 by 200, and 60 pixels of
                // its height fall outside the 140-pixel box.
                videoThumbnail.Stretch = Stretch.UniformToFill;

                Border shadeBorder = new Border();
                videoGrid.Children.Add(shadeBorder);
                shadeBorder.Background = new ImmutableSolidColorBrush(1073741824u);
                shadeBorder.CornerRadius = new CornerRadius(12.0, 12.0, 12.0, 12.0);

                Border playBorder = new Border();
                videoGrid.Children.Add(playBorder);
                playBorder.Background = new ImmutableSolidColorBrush(2415919104u);
                // A corner radius of half the 40-pixel size turns the square border into a circle
                // behind the play icon.
                playBorder.CornerRadius = new CornerRadius(20.0, 20.0, 20.0, 20.0);
                playBorder.Width = 40.0;
                playBorder.Height = 40.0;
                playBorder.HorizontalAlignment = HorizontalAlignment.Center;
                playBorder.VerticalAlignment = VerticalAlignment.Center;

                PathIcon playIcon = new PathIcon();
                playBorder.Child = playIcon;
                playIcon.SetValue(PathIcon.DataProperty, Resource(context, "play_regular"));
                playIcon.Foreground = new ImmutableSolidColorBrush(uint.MaxValue);
                playIcon.Width = 20.0;
                playIcon.Height = 20.0;
                playIcon.HorizontalAlignment = HorizontalAlignment.Center;
                playIcon.VerticalAlignment = VerticalAlignment.Center;

                Button fileButton = new Button();
                filePanel.Children.Add(fileButton);
                // The button uses the same brush for its background and border as the two styles
                // below set for the presenter.
                fileButton.Background = new ImmutableSolidColorBrush(16777215u);
                fileButton.BorderBrush = new ImmutableSolidColorBrush(16777215u);
                fileButton.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                fileButton.Padding = new Thickness(5.0, 5.0, 5.0, 5.0);
                fileButton.Margin = new Thickness(5.0, 5.0, 5.0, 5.0);
                fileButton.Cursor = new Cursor(StandardCursorType.Hand);
                fileButton.Bind(Button.CommandProperty,
                    Reflect(context, "$parent[ListBox].((vm:MessageDetailViewModel)DataContext).OpenFileCommand"));
                fileButton.Bind(Button.CommandParameterProperty, Reflect(context, "FileUrl"));
                AutomationProperties.SetName(fileButton, AppResources.A11yOpenFile);
                fileButton.Bind(Visual.IsVisibleProperty, VideoBinding(context, "Invert"));
                // The fluent selector is equivalent to Button:pointerover /template/
                // ContentPresenter#PART_ContentPresenter. Because it sits in the button's own
                // Styles, it overrides the theme's hover background on the template's presenter
                // with this button's brush; the next style does the same for the pressed state.
                fileButton.Styles.Add(new Style
                {
                    Selector = ((Selector?)null).OfType(typeof(Button)).Class(":pointerover")
                        .Template()
                        .OfType(typeof(ContentPresenter))
                        .Name("PART_ContentPresenter"),
                    Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(16777215u)) }
                });
                fileButton.Styles.Add(new Style
                {
                    Selector = ((Selector?)null).OfType(typeof(Button)).Class(":pressed")
                        .Template()
                        .OfType(typeof(ContentPresenter))
                        .Name("PART_ContentPresenter"),
                    Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(16777215u)) }
                });

                StackPanel fileContent = new StackPanel();
                fileButton.Content = fileContent;
                fileContent.Orientation = Orientation.Horizontal;
                fileContent.Spacing = 8.0;

                PathIcon fileIcon = new PathIcon();
                fileContent.Children.Add(fileIcon);
                // The icon geometry is chosen by FileIconConverter from the file URL, not from the
                // file name.
                fileIcon.Bind(PathIcon.DataProperty, Reflect(context, "FileUrl", "FileIconConverter"));
                fileIcon.Foreground = new ImmutableSolidColorBrush(4283782485u);
                fileIcon.Width = 18.0;
                fileIcon.Height = 18.0;
                fileIcon.VerticalAlignment = VerticalAlignment.Center;

                TextBlock fileNameText = new TextBlock();
                fileContent.Children.Add(fileNameText);
                fileNameText.Bind(TextBlock.TextProperty, Reflect(context, "FileName"));
                fileNameText.Classes.Add("MBodyTextStyle");
                fileNameText.FontWeight = FontWeight.SemiBold;
                // Long names are cut with an ellipsis at 180 pixels. Together with the 18-pixel
                // icon and 8-pixel spacing, the row's content stays within 206 pixels, inside the
                // 280-pixel bubble.
                fileNameText.TextTrimming = TextTrimming.CharacterEllipsis;
                fileNameText.MaxWidth = 180.0;

                // SelectableTextBlock lets the reader select and copy the message text. It is
                // hidden through the same not-null converter whenever Text is null.
                SelectableTextBlock messageText = new SelectableTextBlock();
                bubbleContent.Children.Add(messageText);
                messageText.Bind(TextBlock.TextProperty, Reflect(context, "Text"));
                messageText.Bind(Visual.IsVisibleProperty, Reflect(context, "Text", "NotNullToVisibilityConverter"));
                messageText.Classes.Add("MBodyTextStyle");
                messageText.Classes.Add("Wrap");
                messageText.Padding = new Thickness(5.0, 5.0, 5.0, 5.0);

                // Reactions sit in the content column below the bubble row, not inside the bubble.
                // They are hidden by the count converter reading the eoe step after eoc, while the
                // items come from eoc alone.
                ItemsControl reactions = new ItemsControl();
                contentPanel.Children.Add(reactions);
                reactions.Bind(ItemsControl.ItemsSourceProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.eoc())));
                reactions.Bind(Visual.IsVisibleProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.eoc(), CompiledAvaloniaXaml.XamlIlHelpers.eoe()), "CollectionCountToVisibilityConverter"));
                reactions.HorizontalAlignment = HorizontalAlignment.Left;
                // The negative top margin pulls the reactions row 3 pixels up toward the bubble
                // row.
                reactions.Margin = new Thickness(0.0, -3.0, 0.0, 0.0);
                // The ItemsControl calls Build_19 whenever it needs a panel. The item template
                // ignores both of its arguments and calls Build_20, so each reaction's content
                // depends only on bindings against its MessageReaction data context.
                reactions.ItemsPanel = new FuncTemplate<Panel?>(() => (Panel?)Build_19(context));
                reactions.ItemTemplate = new FuncDataTemplate<MessageReaction>((_, _) => (Control?)Build_20(context));

                Label timeLabel = new Label();
                contentPanel.Children.Add(timeLabel);
                // The timestamp is formatted by DateToShortTimeStringConverter from the value at
                // path eok.
                timeLabel.Bind(ContentControl.ContentProperty,
                    Compiled(context, Path(CompiledAvaloniaXaml.XamlIlHelpers.eok()), "DateToShortTimeStringConverter"));
                timeLabel.Classes.Add("MSecondaryTextStyle");

                ((System.ComponentModel.ISupportInitialize)root).EndInit();
                return root;
            }

            /// <summary>
            /// Looks up key as a static resource at call time, so every converter key used in
            /// several bindings is looked up once per binding.
            /// </summary>
            private static object? Resource(IServiceProvider context, string key)
            {
                return new StaticResourceExtension(key).ProvideValue(context);
            }

            /// <summary>
            /// Adds each property as one step of the path, in order. Path(enn(), ent()) therefore
            /// reads ent's property on the object returned by enn. Each step uses an
            /// INotifyPropertyChanged accessor, so the binding updates when any step raises
            /// PropertyChanged.
            /// </summary>
            private static CompiledBindingPath Path(params IPropertyInfo[] properties)
            {
                CompiledBindingPathBuilder builder = new CompiledBindingPathBuilder();
                foreach (IPropertyInfo property in properties)
                {
                    builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
                }
                return builder.Build();
            }

            /// <summary>
            /// Each optional part is applied only when supplied. A null converterParameter
            /// therefore means the same as none, and BindingMode.Default leaves the extension's own
            /// mode in place.
            /// </summary>
            private static CompiledBinding Compiled(IServiceProvider context, CompiledBindingPath path, string? converterKey = null, object? converterParameter = null, BindingMode mode = BindingMode.Default)
            {
                CompiledBindingExtension binding = new CompiledBindingExtension(path);
                if (converterKey != null)
                {
                    // The explicit cast throws if the resource exists but is not an
                    // IValueConverter; a null resource leaves the binding without a converter.
                    binding.Converter = (IValueConverter?)Resource(context, converterKey);
                }
                if (converterParameter != null)
                {
                    binding.ConverterParameter = converterParameter;
                }
                if (mode != BindingMode.Default)
                {
                    binding.Mode = mode;
                }
                return binding.ProvideValue(context);
            }

            /// <summary>
            /// Reflection bindings resolve the string path at run time, which lets paths use
            /// $parent and inline casts. Only a converter can be added here, with no mode or
            /// parameter.
            /// </summary>
            private static ReflectionBinding Reflect(IServiceProvider context, string path, string? converterKey = null)
            {
                ReflectionBindingExtension binding = new ReflectionBindingExtension(path);
                if (converterKey != null)
                {
                    binding.Converter = (IValueConverter?)Resource(context, converterKey);
                }
                return binding.ProvideValue(context);
            }

            /// <summary>
            /// Each call builds a new MultiBinding whose converter receives four values in the
            /// fixed order ImageMimeType, FileName, FileUrl, EncryptionKey. Reordering this array
            /// changes which value the converter sees at each position.
            /// </summary>
            private static MultiBinding VideoBinding(IServiceProvider context, object? converterParameter)
            {
                MultiBinding multiBinding = new MultiBinding();
                // Every call uses IsVideoMultiConverter. Only the parameter differs, null for the
                // video button and "Invert" for the file button.
                multiBinding.Converter = (IMultiValueConverter?)Resource(context, "IsVideoMultiConverter");
                if (converterParameter != null)
                {
                    multiBinding.ConverterParameter = converterParameter;
                }
                foreach (string path in new[] { "ImageMimeType", "FileName", "FileUrl", "EncryptionKey" })
                {
                    multiBinding.Bindings.Add(new ReflectionBindingExtension { Path = path }.ProvideValue(context));
                }
                return multiBinding;
            }
        }
    }
}
