/*
 * Builds the resource objects for the MessageDetail control: one geometry and a set of converters.
 * Every method creates a new instance on each call and returns it typed as object. The class is
 * private and nested, so only MessageDetail can reach these factories.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace welvorix.avalonia;

public partial class MessageDetail : UserControl
{
    private static partial class ResourceFactory
    {
        /// <summary>
        /// There is no caching, so two calls give two separate converter objects. Because the
        /// return type is object, callers must cast the result or store it untyped.
        /// </summary>
        public static object CreateDateToShortTimeStringConverter()
        {
            return new DateToShortTimeStringConverter();
        }

        public static object CreateViewModeVisibilityConverter()
        {
            return new ViewModeVisibilityConverter();
        }

        /// <summary>
        /// Rect.Parse reads "0,0,50,50" as x, y, width and height. The ellipse therefore fills a 50
        /// by 50 square at the origin, which makes a circle of diameter 50 centred at (25,25).
        /// </summary>
        public static object CreateEllipseGeometry()
        {
            // The rectangle is parsed again on every call, and each call returns its own geometry
            // object.
            return new EllipseGeometry { Rect = Rect.Parse("0,0,50,50") };
        }

        public static object CreateMessageSendBtnConverter()
        {
            return new MessageSendBtnConverter();
        }

        public static object CreateMessageListImageVisibilityConverter()
        {
            return new MessageListImageVisibilityConverter();
        }

        public static object CreateMessageIconConverter()
        {
            return new MessageIconConverter();
        }

        public static object CreateMessageListToImageConverter()
        {
            return new MessageListToImageConverter();
        }

        public static object CreateAvatarInitialsTextConverter()
        {
            return new AvatarInitialsTextConverter();
        }

        public static object CreateShowCallTypeDetailConverter()
        {
            return new ShowCallTypeDetailConverter();
        }

        public static object CreateNotNullToVisibilityConverter()
        {
            return new NotNullToVisibilityConverter();
        }

        public static object CreateUrlToBitmapConverter()
        {
            return new UrlToBitmapConverter();
        }

        public static object CreateCollectionCountToVisibilityConverter()
        {
            return new CollectionCountToVisibilityConverter();
        }

        public static object CreateFileIconConverter()
        {
            return new FileIconConverter();
        }

        public static object CreateIsVideoUrlConverter()
        {
            return new IsVideoUrlConverter();
        }

        public static object CreateIsVideoMultiConverter()
        {
            return new IsVideoMultiConverter();
        }

        public static object CreateVideoThumbnailConverter()
        {
            return new VideoThumbnailConverter();
        }

        public static object CreateTextMessageAccessibilityNameConverter()
        {
            // Like every factory above, this returns a fresh converter, so any resources built
            // from it never share one instance.
            return new TextMessageAccessibilityNameConverter();
        }
    }
}
