// Stands in for AvaloniaProgressRing's ProgressRing (the package is not served here): an arc in
// the Foreground brush that turns while IsActive is true.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace AvaloniaProgressRing
{
    public class ProgressRing : Control
    {
        public static readonly StyledProperty<bool> IsActiveProperty =
            AvaloniaProperty.Register<ProgressRing, bool>(nameof(IsActive), true);

        public static readonly StyledProperty<IBrush> ForegroundProperty =
            Avalonia.Controls.Documents.TextElement.ForegroundProperty.AddOwner<ProgressRing>();

        private readonly DispatcherTimer _timer;
        private double _angle;

        static ProgressRing()
        {
            AffectsRender<ProgressRing>(IsActiveProperty, ForegroundProperty);
        }

        public ProgressRing()
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
            _timer.Tick += (_, _) =>
            {
                _angle = (_angle + 12) % 360;
                InvalidateVisual();
            };
        }

        public bool IsActive
        {
            get => GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public IBrush Foreground
        {
            get => GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            UpdateTimer();
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            _timer.Stop();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == IsActiveProperty)
                UpdateTimer();
        }

        private void UpdateTimer()
        {
            if (IsActive && VisualRoot != null)
                _timer.Start();
            else
                _timer.Stop();
        }

        public override void Render(DrawingContext context)
        {
            if (!IsActive)
                return;
            var size = Math.Min(Bounds.Width, Bounds.Height);
            if (size <= 0)
                return;
            var thickness = Math.Max(1, size / 10);
            var radius = (size - thickness) / 2;
            var centre = new Point(Bounds.Width / 2, Bounds.Height / 2);
            // A three-quarter arc starting at the current angle.
            var start = _angle * Math.PI / 180;
            var end = start + 1.5 * Math.PI;
            var geometry = new StreamGeometry();
            using (var g = geometry.Open())
            {
                g.BeginFigure(centre + new Vector(Math.Cos(start), Math.Sin(start)) * radius, false);
                g.ArcTo(centre + new Vector(Math.Cos(end), Math.Sin(end)) * radius, new Size(radius, radius), 0, true, SweepDirection.Clockwise);
                g.EndFigure(false);
            }
            context.DrawGeometry(null, new Pen(Foreground ?? Brushes.Gray, thickness, lineCap: PenLineCap.Round), geometry);
        }
    }
}
