/*
 * Builds instances of the listed welvorix.avalonia types, plus one ellipse geometry, each through
 * its own static factory method. Every method takes an IServiceProvider and returns a newly
 * constructed object typed as object. The methods share no state and need no call order. Calling
 * any method twice yields two distinct instances.
 */
using global::System;
using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Media;

namespace welvorix.avalonia;

public partial class MessageDetailTablet : UserControl
{
    /// <summary>
    /// Being nested and private, these factories can only be reached from code inside
    /// MessageDetailTablet.
    /// </summary>
    private class ResourceFactory
    {
        /// <summary>
        /// Returns object rather than the concrete type, so every factory here has the same
        /// signature and the caller must cast to use type-specific members.
        /// </summary>
        public static object CreateDateToShortTimeStringConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.DateToShortTimeStringConverter();
        }

        public static object CreateViewModeVisibilityConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.ViewModeVisibilityConverter();
        }

        public static object CreateMessageSendBtnConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.MessageSendBtnConverter();
        }

        public static object CreateMessageListImageVisibilityConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.MessageListImageVisibilityConverter();
        }

        public static object CreateMessageIconConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.MessageIconConverter();
        }

        public static object CreateMessageListToImageConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.MessageListToImageConverter();
        }

        public static object CreateAvatarInitialsTextConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.AvatarInitialsTextConverter();
        }

        public static object CreateNotNullToVisibilityConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.NotNullToVisibilityConverter();
        }

        public static object CreateUrlToBitmapConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.UrlToBitmapConverter();
        }

        /// <summary>
        /// This is the only factory that sets properties after construction; all others call a
        /// parameterless constructor and return it as is.
        /// </summary>
        public static object CreateAvatarClipGeometry(global::System.IServiceProvider serviceProvider)
        {
            return new global::Avalonia.Media.EllipseGeometry() {
                // Rect.Parse reads x, y, width and height, so this is a 40 by 40 box at the
                // origin. The ellipse fills that box, giving a circle of radius 20 centred at
                // (20,20).
                Rect = global::Avalonia.Rect.Parse("0,0,40,40")
            };
        }

        public static object CreateFileIconConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.FileIconConverter();
        }

        public static object CreateIsVideoUrlConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.IsVideoUrlConverter();
        }

        public static object CreateIsVideoMultiConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.IsVideoMultiConverter();
        }

        public static object CreateVideoThumbnailConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.VideoThumbnailConverter();
        }

        public static object CreateTextMessageAccessibilityNameConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.TextMessageAccessibilityNameConverter();
        }

        /// <summary>
        /// Like the other converter factories, this relies entirely on the type's default
        /// construction, so any settings must come from the type's own defaults.
        /// </summary>
        public static object CreateCollectionCountToVisibilityConverter(global::System.IServiceProvider serviceProvider)
        {
            return new global::welvorix.avalonia.CollectionCountToVisibilityConverter();
        }
    }
}
