/*
 * Paints a fixed-height settings row by hand, with no child controls. It draws a filled circle
 * with an optional vector icon scaled into it, one trimmed line of text to its right, and an
 * optional outline around the row. Each styled property is registered to trigger a redraw, and
 * Render reads them afresh on every pass.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using System;
using System.Globalization;
using System.Linq;

namespace welvorix.avalonia
{
    /// <summary>
    /// Lightweight settings row cell. Draws the brand-coloured circular icon,
    /// the row text and the focus highlight directly on a DrawingContext.
    /// It carries no children and no data template.
    /// </summary>
    public class SettingsRowPresenter : Control
    {
        public static readonly StyledProperty<object?> RowTextProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, object?>(nameof(RowText));
        public static readonly StyledProperty<object?> RowIconProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, object?>(nameof(RowIcon));
        public static readonly StyledProperty<IBrush?> BrandBrushProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, IBrush?>(nameof(BrandBrush));
        public static readonly StyledProperty<IBrush?> TextBrushProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, IBrush?>(nameof(TextBrush));
        public static readonly StyledProperty<FontFamily> TextFontFamilyProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, FontFamily>(nameof(TextFontFamily), FontFamily.Default);
        public static readonly StyledProperty<double> TextFontSizeProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, double>(nameof(TextFontSize), 16.0);
        public static readonly StyledProperty<IBrush?> FocusBorderBrushProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, IBrush?>(nameof(FocusBorderBrush));
        public static readonly StyledProperty<Thickness> FocusBorderThicknessProperty =
            AvaloniaProperty.Register<SettingsRowPresenter, Thickness>(nameof(FocusBorderThickness));

        public object? RowText
        {
            get => GetValue(RowTextProperty);
            set => SetValue(RowTextProperty, value);
        }
        public object? RowIcon
        {
            get => GetValue(RowIconProperty);
            set => SetValue(RowIconProperty, value);
        }
        public IBrush? BrandBrush
        {
            get => GetValue(BrandBrushProperty);
            set => SetValue(BrandBrushProperty, value);
        }
        public IBrush? TextBrush
        {
            get => GetValue(TextBrushProperty);
            set => SetValue(TextBrushProperty, value);
        }
        public FontFamily TextFontFamily
        {
            get => GetValue(TextFontFamilyProperty);
            set => SetValue(TextFontFamilyProperty, value);
        }
        public double TextFontSize
        {
            get => GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }
        public IBrush? FocusBorderBrush
        {
            get => GetValue(FocusBorderBrushProperty);
            set => SetValue(FocusBorderBrushProperty, value);
        }
        public Thickness FocusBorderThickness
        {
            get => GetValue(FocusBorderThicknessProperty);
            set => SetValue(FocusBorderThicknessProperty, value);
        }

        /// <summary>
        /// Only rendering is invalidated, not measure, since the row's size never depends on these
        /// properties.
        /// </summary>
        static SettingsRowPresenter()
        {
            AffectsRender<SettingsRowPresenter>(
                RowTextProperty, RowIconProperty, BrandBrushProperty, TextBrushProperty,
                TextFontFamilyProperty, TextFontSizeProperty, FocusBorderBrushProperty,
                FocusBorderThicknessProperty);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Fill the available width (guarding against an infinite width)
            // at the fixed row height.
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, 56.0);
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);
            double width = Bounds.Width;
            double height = Bounds.Height;
            // A zero-size row, such as one not yet arranged, draws nothing.
            if (width <= 0 || height <= 0) return;

            // Later draws paint over earlier ones, so the outline sits above the icon and text.
            DrawIcon(context, height);
            DrawText(context, width, height);
            DrawFocusBorder(context, width, height);
        }

        private void DrawIcon(DrawingContext context, double height)
        {
            var center = new Point(36, height / 2);
            // The circle has radius 20 and is centred 36 from the left, so it spans x 16 to 56; it
            // falls back to DodgerBlue when no brand brush is set.
            context.DrawEllipse(BrandBrush ?? Brushes.DodgerBlue, null, center, 20, 20);

            // Only a Geometry icon is drawn; any other value, or a geometry with zero width or
            // height, leaves just the circle and avoids a division by zero below.
            if (RowIcon is not Geometry geometry ||
                geometry.Bounds.Width <= 0 || geometry.Bounds.Height <= 0)
                return;

            var bounds = geometry.Bounds;
            const double iconSize = 22;
            // A uniform scale fits the longer side into 22 units. Bounds 24 by 12 at (2, 6) give a
            // scale of 22/24, about 0.917, and a 22 by 11 icon; with the centre at (36, 28) its
            // top-left lands at (25, 22.5).
            double scale = Math.Min(iconSize / bounds.Width, iconSize / bounds.Height);
            double x = center.X - bounds.Width * scale / 2;
            double y = center.Y - bounds.Height * scale / 2;
            // Applied left to right: move the geometry's corner to the origin, scale it, then
            // shift it to the computed top-left.
            var transform = Matrix.CreateTranslation(-bounds.X, -bounds.Y)
                          * Matrix.CreateScale(scale, scale)
                          * Matrix.CreateTranslation(x, y);
            using (context.PushTransform(transform))
                context.DrawGeometry(Brushes.White, null, geometry);
        }

        private void DrawText(DrawingContext context, double width, double height)
        {
            // Any object is shown through ToString; null, empty or whitespace text draws nothing.
            string? text = RowText?.ToString();
            if (string.IsNullOrWhiteSpace(text))
                return;

            const double textLeft = 72;
            // Text starts 16 units right of the circle's edge and keeps a 16-unit right margin. A
            // 300-wide row leaves 212 units, and a row 88 wide or narrower leaves none.
            double maxTextWidth = Math.Max(0, width - textLeft - 16);

            // No room for the text: skip the layout allocation.
            if (maxTextWidth <= 0)
                return;

            // Text is kept to one line, cut with an ellipsis at the width limit, and the brush
            // falls back to black.
            var formattedText = new FormattedText(
                text,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(TextFontFamily),
                TextFontSize,
                TextBrush ?? Brushes.Black)
            {
                MaxTextWidth = maxTextWidth,
                MaxLineCount = 1,
                Trimming = TextTrimming.CharacterEllipsis
            };

            // The text is centred vertically, clamped at 0 so text taller than the row starts at
            // the top instead of above it.
            context.DrawText(
                formattedText,
                new Point(textLeft, Math.Max(0, (height - formattedText.Height) / 2)));
        }

        private void DrawFocusBorder(DrawingContext context, double width, double height)
        {
            // A uniform stroke uses the largest of the four sides, so Thickness(1,2,1,4) strokes
            // at 4 on every edge.
            double thickness = Math.Max(
                Math.Max(FocusBorderThickness.Left, FocusBorderThickness.Top),
                Math.Max(FocusBorderThickness.Right, FocusBorderThickness.Bottom));
            if (thickness <= 0 || FocusBorderBrush is null) return;

            double half = thickness / 2;
            // The rectangle is inset by half the stroke so the whole pen stays inside the bounds:
            // thickness 2 on a 300 by 56 row gives Rect(1, 1, 298, 54).
            var rect = new Rect(half, half, Math.Max(0, width - thickness), Math.Max(0, height - thickness));
            context.DrawRectangle(null, new Pen(FocusBorderBrush, thickness), rect);
        }
    }
}
