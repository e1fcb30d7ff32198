/*
 * Builds in code the visual tree for one message item in a list: a right-aligned bubble holding an
 * image thumbnail, a video preview or a file link, and the message text, followed by a reaction
 * strip and a footer with a time and a checkmark. Build_20 creates each control, sets its fixed
 * layout values and attaches bindings made by the small helpers at the end, which look up
 * converters and geometries as static resources through the passed service provider. Message
 * fields bind against the item's own data context, while every command climbs to the enclosing
 * ListBox and uses its view model. The reaction panel and item template are built later, on
 * demand, by Build_21 and Build_22.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using System;
using System.Collections;
using welvorix.avalonia.Resources.Languages;
using welvorix.core;

namespace welvorix.avalonia;

public partial class MessageDetailTablet : UserControl
{
    private partial class XamlClosure_61
    {
        /// <summary>
        /// Returns a new, unshared tree on each call, so every list item gets its own controls and
        /// bindings; the service provider must be able to resolve every resource key used below,
        /// because each lookup happens during this call.
        /// </summary>
        public static unsafe object Build_20(IServiceProvider services)
        {
            // The right margin (22) is larger than the left (10), so the bubble sits slightly in
            // from the right edge of the item.
            var root = new Grid { Margin = new Thickness(10, 10, 22, 10) };
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // With an inner width of 500 the star weights 1 and 4 give 100 and 400; the message
            // column is also never allowed to exceed 700.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star), MaxWidth = 700 });

            var column = new StackPanel { Spacing = 5, Orientation = Orientation.Vertical };
            // Column 1 is the wider right column, which leaves column 0 as empty space on the
            // left.
            Grid.SetColumn(column, 1);
            root.Children.Add(column);

            // Corner radii run top-left, top-right, bottom-right, bottom-left, so only the
            // bottom-right corner is square, on the side the bubble is aligned to.
            var bubble = new Border
            {
                Background = new ImmutableSolidColorBrush(0xFFF5F5F5),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(5),
                CornerRadius = new CornerRadius(15, 15, 0, 15),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            column.Children.Add(bubble);

            var emojiPicker = new EmojiPicker();
            // The command comes from the nearest ancestor ListBox's data context rather than from
            // the message, so outside a ListBox this binding finds no command.
            emojiPicker.Bind(EmojiPicker.EmojiCommandProperty, ReflectionBind(services, "$parent[ListBox].DataContext.ReactToMessageCommand"));
            // Attaching the flyout does not open it; it shows only when
            // FlyoutBase.ShowAttachedFlyout is called for this bubble.
            FlyoutBase.SetAttachedFlyout(bubble, new Flyout { Placement = PlacementMode.Right, Content = emojiPicker });

            var content = new StackPanel();
            bubble.Child = content;

            var imageButton = new Button { Padding = new Thickness(0), Margin = new Thickness(5) };
            imageButton.Classes.Add("Transparent");
            // The button is hidden through the converter keyed on ImageUrl, while the picture
            // inside is loaded from ThumbnailUrl; the two can differ.
            imageButton.Bind(Visual.IsVisibleProperty, ReflectionBind(services, "ImageUrl", "NotNullToVisibilityConverter"));
            imageButton.Bind(Button.CommandProperty, ReflectionBind(services, "$parent[ListBox].((vm:MessageDetailViewModel)DataContext).ViewFullImageCommand"));
            // The full image URL, not the thumbnail URL, is handed to the view command.
            imageButton.Bind(Button.CommandParameterProperty, ReflectionBind(services, "ImageUrl"));
            AutomationProperties.SetName(imageButton, AppResources.A11yViewImage);
            // Uniform stretch keeps the aspect ratio inside the 120 by 120 cap; a 400 by 200 image
            // shows as 120 by 60.
            var thumbnail = new Image { MaxWidth = 120, MaxHeight = 120, Stretch = Stretch.Uniform };
            thumbnail.Bind(Image.SourceProperty, ReflectionBind(services, "ThumbnailUrl", "UrlToBitmapConverter"));
            imageButton.Content = thumbnail;
            content.Children.Add(imageButton);

            var videoButton = new Button
            {
                Padding = new Thickness(0),
                Margin = new Thickness(5),
                Cursor = new Cursor(StandardCursorType.Hand)
            };
            videoButton.Classes.Add("Transparent");
            videoButton.Bind(Button.CommandProperty, ReflectionBind(services, "$parent[ListBox].((vm:MessageDetailViewModel)DataContext).PlayVideoCommand"));
            videoButton.Bind(Button.CommandParameterProperty, ReflectionBind(services, "FileUrl"));
            AutomationProperties.SetName(videoButton, AppResources.A11yPlayVideo);
            // Visibility comes from a four-value multi-binding with no converter parameter; the
            // file button below uses the same inputs with the parameter "Invert".
            videoButton.Bind(Visual.IsVisibleProperty, IsVideoBinding(services, null));

            // The Grid stacks its children in the order added: thumbnail, then a dimming layer,
            // then the play badge on top.
            var videoPreview = new Grid { Width = 200, Height = 140 };
            // UniformToFill overflows the 200 by 140 area in one direction for most aspect ratios,
            // and ClipToBounds stops that overflow from drawing outside the frame.
            var thumbnailFrame = new Border
            {
                Background = new ImmutableSolidColorBrush(0xFF1A1A1A),
                CornerRadius = new CornerRadius(12),
                ClipToBounds = true
            };
            var videoThumbnail = new Image { Stretch = Stretch.UniformToFill };
            videoThumbnail.Bind(Image.SourceProperty, ReflectionBind(services, "FileUrl", "VideoThumbnailConverter"));
            thumbnailFrame.Child = videoThumbnail;
            videoPreview.Children.Add(thumbnailFrame);
            // A translucent dark layer over the thumbnail, with the same corner radius so it lines
            // up with the frame.
            videoPreview.Children.Add(new Border
            {
                Background = new ImmutableSolidColorBrush(0x40000000),
                CornerRadius = new CornerRadius(12)
            });
            // A radius of 20 on a 40 by 40 border makes the badge a circle.
            var playBadge = new Border
            {
                Background = new ImmutableSolidColorBrush(0x90000000),
                CornerRadius = new CornerRadius(20),
                Width = 40,
                Height = 40,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            playBadge.Child = new PathIcon
            {
                Data = Resource<Geometry>(services, "play_regular"),
                Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF),
                Width = 20,
                Height = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            videoPreview.Children.Add(playBadge);
            videoButton.Content = videoPreview;
            content.Children.Add(videoButton);

            // Background and border brushes have an alpha byte of zero, so the button draws no
            // fill or border of its own.
            var fileButton = new Button
            {
                Background = new ImmutableSolidColorBrush(0x00FFFFFF),
                BorderBrush = new ImmutableSolidColorBrush(0x00FFFFFF),
                BorderThickness = new Thickness(0),
                Padding = new Thickness(5),
                Margin = new Thickness(5),
                Cursor = new Cursor(StandardCursorType.Hand)
            };
            fileButton.Bind(Button.CommandProperty, ReflectionBind(services, "$parent[ListBox].((vm:MessageDetailViewModel)DataContext).OpenFileCommand"));
            fileButton.Bind(Button.CommandParameterProperty, ReflectionBind(services, "FileUrl"));
            AutomationProperties.SetName(fileButton, AppResources.A11yOpenFile);
            fileButton.Bind(Visual.IsVisibleProperty, IsVideoBinding(services, "Invert"));
            // These two styles reach into the button's template and keep PART_ContentPresenter
            // transparent while the pointer is over the button or it is pressed, so the theme's
            // hover and pressed backgrounds do not show.
            fileButton.Styles.Add(TransparentPresenterStyle(":pointerover"));
            fileButton.Styles.Add(TransparentPresenterStyle(":pressed"));

            var fileRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            var fileIcon = new PathIcon
            {
                Foreground = new ImmutableSolidColorBrush(0xFF555555),
                Width = 18,
                Height = 18,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The icon geometry is chosen by a converter from the file URL.
            fileIcon.Bind(PathIcon.DataProperty, ReflectionBind(services, "FileUrl", "FileIconConverter"));
            fileRow.Children.Add(fileIcon);
            // Names longer than 180 units are cut with an ellipsis instead of widening the bubble.
            var fileName = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxWidth = 180
            };
            fileName.Bind(TextBlock.TextProperty, ReflectionBind(services, "FileName"));
            fileName.Classes.Add("DBodyTextStyle");
            fileRow.Children.Add(fileName);
            fileButton.Content = fileRow;
            content.Children.Add(fileButton);

            // SelectableTextBlock derives from TextBlock, which is why the TextBlock text property
            // is bound.
            var messageText = new SelectableTextBlock { Padding = new Thickness(5), TextWrapping = TextWrapping.Wrap };
            messageText.Classes.Add("DBodyTextStyle");
            messageText.Bind(Visual.IsVisibleProperty, ReflectionBind(services, "Text", "NotNullToVisibilityConverter"));
            messageText.Bind(TextBlock.TextProperty, ReflectionBind(services, "Text"));
            content.Children.Add(messageText);

            // The negative top margin pulls the reaction strip 3 units up toward the bubble.
            var reactions = new ItemsControl
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, -3, 0, 0)
            };
            // These bindings resolve ReactionGroups on the message by reflection, while the
            // footer bindings cast the data context to MessageReaction; a context of another type
            // makes those getters throw an invalid cast.
            reactions.Bind(ItemsControl.ItemsSourceProperty, ReflectionBind(services, "ReactionGroups"));
            // The strip's visibility follows the group count through a converter.
            reactions.Bind(Visual.IsVisibleProperty, ReflectionBind(services, "ReactionGroups.Count", "CollectionCountToVisibilityConverter"));
            // The panel and item controls are not built here; the deferred factories call Build_21
            // and Build_22 through their addresses, with these services, whenever a template is
            // instantiated.
            reactions.ItemsPanel = new ItemsPanelTemplate
            {
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&Build_21, services)
            };
            reactions.ItemTemplate = new DataTemplate
            {
                DataType = typeof(MessageReaction),
                Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)&Build_22, services)
            };
            column.Children.Add(reactions);

            var footer = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Spacing = 5
            };
            // The time text is the ReactionTime value formatted by the short-time converter.
            var time = new Label();
            time.Bind(ContentControl.ContentProperty, CompiledBind(services,
                Property(new CompiledBindingPathBuilder(), "ReactionTime", x => ((MessageReaction)x).ReactionTime, typeof(object)),
                "DateToShortTimeStringConverter"));
            time.Classes.Add("DSecondaryTextStyle");
            footer.Children.Add(time);
            var sentMark = new PathIcon
            {
                Data = Resource<Geometry>(services, "checkmark_regular"),
                Width = 12,
                Height = 12,
                Foreground = new ImmutableSolidColorBrush(0xFF4CAF50)
            };
            // The checkmark shows only while FromMe is true.
            sentMark.Bind(Visual.IsVisibleProperty, CompiledBind(services,
                Property(new CompiledBindingPathBuilder(), "FromMe", x => ((MessageReaction)x).FromMe, typeof(bool))));
            footer.Children.Add(sentMark);
            column.Children.Add(footer);

            // The caller receives the outer Grid; every other control is reachable only through
            // its children.
            return root;
        }

        /// <summary>
        /// A resource found under the key but of another type makes the cast throw.
        /// </summary>
        private static T Resource<T>(IServiceProvider services, string key)
            => (T)new StaticResourceExtension(key).ProvideValue(services);

        /// <summary>
        /// The path is resolved by reflection against the data context at run time, so a misspelled
        /// path fails silently instead of at build time; a null converter key leaves the binding
        /// without a converter.
        /// </summary>
        private static ReflectionBinding ReflectionBind(IServiceProvider services, string path, string converterKey = null)
        {
            var binding = new ReflectionBindingExtension(path);
            if (converterKey != null)
                binding.Converter = Resource<IValueConverter>(services, converterKey);
            return binding.ProvideValue(services);
        }

        /// <summary>
        /// The setter is null, so the property is read-only, and the INPC accessor lets the binding
        /// follow PropertyChanged notifications from the source object.
        /// </summary>
        private static CompiledBindingPathBuilder Property(CompiledBindingPathBuilder builder, string name, Func<object, object> getter, Type propertyType)
            => builder.Property(new ClrPropertyInfo(name, getter, null, propertyType), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);

        /// <summary>
        /// Build freezes the path before the binding extension is created; the converter is
        /// optional, as in ReflectionBind.
        /// </summary>
        private static CompiledBinding CompiledBind(IServiceProvider services, CompiledBindingPathBuilder path, string converterKey = null)
        {
            var binding = new CompiledBindingExtension(path.Build());
            if (converterKey != null)
                binding.Converter = Resource<IValueConverter>(services, converterKey);
            return binding.ProvideValue(services);
        }

        /// <summary>
        /// The multi-value converter receives the child binding values in the order they are added
        /// below, so changing that order changes what it reads in each position.
        /// </summary>
        private static MultiBinding IsVideoBinding(IServiceProvider services, object converterParameter)
        {
            var binding = new MultiBinding
            {
                Converter = Resource<IMultiValueConverter>(services, "IsVideoMultiConverter"),
                ConverterParameter = converterParameter
            };
            // Each input is a separate reflection binding, so a change to any one of the four
            // fields re-runs the converter.
            foreach (var path in new[] { "ImageMimeType", "FileName", "FileUrl", "EncryptionKey" })
                binding.Bindings.Add(ReflectionBind(services, path));
            return binding;
        }

        /// <summary>
        /// The pseudo-class is passed with its colon, so each call yields one style for a single
        /// interaction state.
        /// </summary>
        private static Style TransparentPresenterStyle(string pseudoClass)
            => new Style(x => x.OfType<Button>().Class(pseudoClass).Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"))
            {
                Setters =
                {
                    new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF))
                }
            };
    }
}
