/*
 * Lets the user zoom and pan a bitmap behind a fixed 200-pixel square centred in a container, and
 * works out which source-pixel rectangle lies under that square. Slider changes set a shared scale
 * transform, and pointer drags shift a translate transform. After either change, the translation
 * is clamped so the image edges never enter the square. The lowest zoom allowed comes from the
 * image's uniform-fit display size, so the image always covers the 200 pixels. The view model
 * mirrors the scale, translation and container size, and is handed ComputeSourceCropRect as a
 * callback.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using System;
using System.ComponentModel;

namespace welvorix.avalonia;

public partial class ImageCropperView : UserControl
{
    /// <summary>
    /// True from a press until release; OnPointerMoved does nothing while it is false.
    /// </summary>
    private bool _isPanning;
    /// <summary>
    /// Previous pointer position in container coordinates, so each move applies only the distance
    /// since the last event.
    /// </summary>
    private Point _lastPoint;
    /// <summary>
    /// Kept so WireUpViewModel can unsubscribe from the old instance when DataContext changes.
    /// </summary>
    private ImageCropperViewModel? _viewModel;

    /// <summary>
    /// Looked up by name from the XAML; any of these may be null, and each method checks before
    /// use.
    /// </summary>
    private Border? _imageContainer;
    private Image? _sourceImage;
    private Slider? _zoomSlider;
    private ScaleTransform? _scaleTransform;
    private TranslateTransform? _translateTransform;

    public ImageCropperView()
    {
        InitializeComponent();

        _imageContainer = this.FindControl<Border>("ImageContainer");
        _sourceImage = this.FindControl<Image>("SourceImage");
        _zoomSlider = this.FindControl<Slider>("ZoomSlider");

        // The transforms are taken from the image's existing RenderTransform group, not created.
        // If the group lacks a scale or translate child, zoom or pan has no visual effect but the
        // rest still runs.
        if (_sourceImage?.RenderTransform is TransformGroup tg)
        {
            foreach (var t in tg.Children)
            {
                if (t is ScaleTransform st) _scaleTransform = st;
                else if (t is TranslateTransform tt) _translateTransform = tt;
            }
        }

        if (_imageContainer != null)
        {
            _imageContainer.PointerPressed += OnPointerPressed;
            _imageContainer.PointerMoved += OnPointerMoved;
            _imageContainer.PointerReleased += OnPointerReleased;
            _imageContainer.SizeChanged += OnContainerSizeChanged;
        }

        if (_sourceImage != null)
        {
            _sourceImage.PointerPressed += OnPointerPressed;
            _sourceImage.PointerMoved += OnPointerMoved;
            _sourceImage.PointerReleased += OnPointerReleased;
            // A new bitmap changes the laid-out image size, so the minimum zoom is recomputed
            // then.
            _sourceImage.SizeChanged += (s, e) => EnforceMinZoom();
        }

        if (_zoomSlider != null)
        {
            _zoomSlider.PropertyChanged += OnSliderPropertyChanged;
        }

        // Both events rewire because DataContext may be set before or after loading; repeated
        // calls are harmless since subscriptions only change when the instance changes.
        DataContextChanged += (s, e) => WireUpViewModel();
        Loaded += (s, e) => WireUpViewModel();
    }

    private void WireUpViewModel()
    {
        var vm = DataContext as ImageCropperViewModel;
        // Unsubscribing, subscribing and resetting happen only for a new instance; container size
        // and callback are refreshed on every call.
        if (vm != _viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            _viewModel = vm;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }

            ResetAllTransforms();
        }

        UpdateViewModelContainerSize();

        if (_viewModel != null)
        {
            // Assigned unconditionally, replacing any earlier callback.
            _viewModel.GetCropRectCallback = ComputeSourceCropRect;
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Other view model properties are ignored.
        if (e.PropertyName == nameof(ImageCropperViewModel.SourceBitmap))
        {
            // Image changed → reset zoom to default and recompute min
            ResetAllTransforms();
            EnforceMinZoom();
        }
    }

    private void ResetAllTransforms()
    {
        if (_scaleTransform != null)
        {
            _scaleTransform.ScaleX = 1.0;
            _scaleTransform.ScaleY = 1.0;
        }
        if (_translateTransform != null)
        {
            _translateTransform.X = 0;
            _translateTransform.Y = 0;
        }
        if (_zoomSlider != null)
        {
            // Setting Value raises OnSliderPropertyChanged, and the slider keeps Value within
            // Minimum..Maximum, so it may settle above 1.0. The scale below is therefore read back
            // from the slider rather than set to 1.0.
            _zoomSlider.Value = 1.0;
            if (_scaleTransform != null)
            {
                _scaleTransform.ScaleX = _zoomSlider.Value;
                _scaleTransform.ScaleY = _zoomSlider.Value;
            }
        }
        if (_viewModel != null)
        {
            // Taken from the slider so the view model matches the value the slider actually kept;
            // 1.0 when there is no slider.
            _viewModel.Scale = _zoomSlider?.Value ?? 1.0;
            _viewModel.TranslateX = 0;
            _viewModel.TranslateY = 0;
        }
    }

    private void OnSliderPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property.Name == "Value" && _zoomSlider != null)
        {
            // Runs first so a value below the current minimum is raised before it is applied; that
            // raise re-enters this handler with the corrected value.
            EnforceMinZoom();
            double scale = _zoomSlider.Value;
            if (_scaleTransform != null)
            {
                _scaleTransform.ScaleX = scale;
                _scaleTransform.ScaleY = scale;
            }

            EnsureViewModel();
            if (_viewModel != null)
            {
                _viewModel.Scale = scale;
            }
            // Zooming moves the image edges around its centre, so they may now sit inside the crop
            // square.
            ClampTranslation();
        }
    }

    /// <summary>
    /// Returns the actual displayed size of the image inside the Stretch="Uniform" container.
    /// </summary>
    private (double Width, double Height) GetDisplayedImageSize()
    {
        EnsureViewModel();
        if (_viewModel?.SourceBitmap == null || _imageContainer == null)
            return (0, 0);

        // Example: a 1000x500 bitmap in a 260x260 container gives fitScale = min(0.26, 0.52) =
        // 0.26 and a displayed size of 260x130.
        double imgW = _viewModel.SourceBitmap.PixelSize.Width;
        double imgH = _viewModel.SourceBitmap.PixelSize.Height;
        if (imgW <= 0 || imgH <= 0) return (0, 0);

        double containerW = _imageContainer.Bounds.Width;
        double containerH = _imageContainer.Bounds.Height;
        // 260 is used when the container has not been laid out yet.
        if (containerW <= 0) containerW = 260;
        if (containerH <= 0) containerH = 260;

        double fitScale = Math.Min(containerW / imgW, containerH / imgH);
        return (imgW * fitScale, imgH * fitScale);
    }

    /// <summary>
    /// Minimum user scale so the displayed image still covers the 200px crop area.
    /// </summary>
    private double GetMinScale()
    {
        var (dispW, dispH) = GetDisplayedImageSize();
        // Zero means there is no bitmap or size yet; EnforceMinZoom treats it as nothing to
        // enforce.
        if (dispW <= 0 || dispH <= 0) return 0;
        // Continuing the 260x130 example: max(200/260, 200/130) ≈ max(0.77, 1.54) = 1.54, so the
        // shorter side still spans 200 pixels.
        return Math.Max(200.0 / dispW, 200.0 / dispH);
    }

    /// <summary>
    /// Ensures the slider range is bounded by the minimum zoom so the crop area is always fully
    /// covered by the image (no gaps). Also updates the VM scale if the slider is at the boundary.
    /// </summary>
    private void EnforceMinZoom()
    {
        if (_zoomSlider == null) return;

        double minScale = GetMinScale();
        if (minScale <= 0) return;
        double maxRange = minScale * 4.0;

        // Maximum is only ever raised here, never lowered.
        if (_zoomSlider.Maximum < maxRange)
        {
            _zoomSlider.Maximum = maxRange;
        }

        // The tolerance skips setting Minimum again for tiny floating-point differences.
        if (Math.Abs(_zoomSlider.Minimum - minScale) > 0.0001)
        {
            _zoomSlider.Minimum = minScale;
        }

        // If current value is less than min, snap up
        if (_zoomSlider.Value < minScale)
        {
            // This re-raises OnSliderPropertyChanged, which calls back into this method; the
            // second pass finds the value at the minimum and sets nothing.
            _zoomSlider.Value = minScale;
        }

        var (dispW, dispH) = GetDisplayedImageSize();
        Console.WriteLine($"[EnforceMinZoom] minScale={minScale:F3}, sliderMin={_zoomSlider.Minimum:F3}, value={_zoomSlider.Value:F3}, displayed=({dispW:F0}x{dispH:F0})");
    }

    /// <summary>
    /// Calculates how much the image can be panned given the current zoom and clamps the
    /// translation so the crop circle (200px centered) never shows empty space.
    /// Accounts for the transform-origin being the center.
    /// </summary>
    private void ClampTranslation()
    {
        if (_sourceImage == null || _imageContainer == null || _translateTransform == null) return;
        double imgW = _sourceImage.Bounds.Width;
        double imgH = _sourceImage.Bounds.Height;
        if (imgW <= 0 || imgH <= 0) return;

        // The matrix includes the image's render transforms, so mapping the four corners gives
        // where the zoomed and panned image really sits in the container.
        var transform = _sourceImage.TransformToVisual(_imageContainer);
        if (!transform.HasValue) return;
        var m = transform.Value;

        var topLeft = m.Transform(new Point(0, 0));
        var topRight = m.Transform(new Point(imgW, 0));
        var bottomRight = m.Transform(new Point(imgW, imgH));
        var bottomLeft = m.Transform(new Point(0, imgH));

        // Min and max over all four corners give an axis-aligned box that holds for any transform.
        double left = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomRight.X, bottomLeft.X));
        double right = Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomRight.X, bottomLeft.X));
        double top = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomRight.Y, bottomLeft.Y));
        double bottom = Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomRight.Y, bottomLeft.Y));

        double containerCenterX = _imageContainer.Bounds.Width / 2.0;
        double containerCenterY = _imageContainer.Bounds.Height / 2.0;
        // The crop square is the container centre ±100, which is the same 200-pixel square used by
        // GetMinScale and ComputeSourceCropRect.
        double cropLeft = containerCenterX - 100;
        double cropRight = containerCenterX + 100;
        double cropTop = containerCenterY - 100;
        double cropBottom = containerCenterY + 100;

        double correctionX = 0;
        double correctionY = 0;

        // Example: image left edge at 40 and crop left at 30 gives a correction of -10, moving the
        // image back to cover the square. Per axis the first matching side wins.
        if (left > cropLeft)
            correctionX = cropLeft - left;
        else if (right < cropRight)
            correctionX = cropRight - right;

        if (top > cropTop)
            correctionY = cropTop - top;
        else if (bottom < cropBottom)
            correctionY = cropBottom - bottom;

        if (correctionX != 0 || correctionY != 0)
        {
            _translateTransform.X += correctionX;
            _translateTransform.Y += correctionY;
            Console.WriteLine($"[ClampTranslation] img=({left:F0},{top:F0})-({right:F0},{bottom:F0}) crop=({cropLeft:F0},{cropTop:F0})-({cropRight:F0},{cropBottom:F0}) correct=({correctionX:F0},{correctionY:F0})");
        }

        // The view model is synced even when no correction was needed, so it always reflects the
        // current pan.
        if (_viewModel != null)
        {
            _viewModel.TranslateX = _translateTransform.X;
            _viewModel.TranslateY = _translateTransform.Y;
        }
    }

    /// <summary>
    /// Projects the crop circle's bounding box into the source image's pixel coordinate space.
    /// This is called by the ViewModel right before cropping the full-resolution image.
    /// </summary>
    private PixelRect? ComputeSourceCropRect()
    {
        EnsureViewModel();
        if (_imageContainer == null || _sourceImage == null || _viewModel?.SourceBitmap == null)
            return null;

        // Container size and transforms are pushed to the view model first, so its stored state
        // matches the rectangle returned.
        UpdateViewModelContainerSize();

        if (_scaleTransform != null)
        {
            _viewModel!.Scale = _scaleTransform.ScaleX;
        }
        if (_translateTransform != null)
        {
            _viewModel!.TranslateX = _translateTransform.X;
            _viewModel!.TranslateY = _translateTransform.Y;
        }

        // Get the transform matrix converting container coords to image-local coords.
        var transform = _imageContainer.TransformToVisual(_sourceImage);
        if (!transform.HasValue)
            return null;

        var m = transform.Value;

        // Circle bounding box in container coordinates (container is 260x260, circle is 200x200 centered)
        double containerCenterX = _imageContainer.Bounds.Width / 2.0;
        double containerCenterY = _imageContainer.Bounds.Height / 2.0;

        var cornersInContainer = new[]
        {
            new Point(containerCenterX - 100, containerCenterY - 100),
            new Point(containerCenterX + 100, containerCenterY - 100),
            new Point(containerCenterX + 100, containerCenterY + 100),
            new Point(containerCenterX - 100, containerCenterY + 100)
        };

        // Map corners into image-local coordinates (accounts for zoom + pan)
        double imageStretchWidth = _sourceImage.Bounds.Width;
        double imageStretchHeight = _sourceImage.Bounds.Height;
        double sourcePixelWidth = _viewModel.SourceBitmap.PixelSize.Width;
        double sourcePixelHeight = _viewModel.SourceBitmap.PixelSize.Height;

        if (imageStretchWidth <= 0 || imageStretchHeight <= 0 || sourcePixelWidth <= 0 || sourcePixelHeight <= 0)
            return null;

        // With Stretch="Uniform", the image is fitted into the container with uniform scaling
        double fitScale = Math.Min(imageStretchWidth / sourcePixelWidth, imageStretchHeight / sourcePixelHeight);
        if (fitScale <= 0) return null;

        // Unstretched image offset relative to the stretch rect
        double imageOffsetX = (imageStretchWidth - sourcePixelWidth * fitScale) / 2.0;
        double imageOffsetY = (imageStretchHeight - sourcePixelHeight * fitScale) / 2.0;

        double minX = double.MaxValue;
        double minY = double.MaxValue;
        double maxX = double.MinValue;
        double maxY = double.MinValue;

        foreach (var corner in cornersInContainer)
        {
            var inverted = m.Transform(corner);

            // Example: with no zoom or pan, the corner (30, 30) maps to pixel x = 30 / 0.26 ≈
            // 115.4 and y = (30 - 65) / 0.26 ≈ -134.6. The result is not clipped to the bitmap
            // here.
            double localX = (inverted.X - imageOffsetX) / fitScale;
            double localY = (inverted.Y - imageOffsetY) / fitScale;

            minX = Math.Min(minX, localX);
            minY = Math.Min(minY, localY);
            maxX = Math.Max(maxX, localX);
            maxY = Math.Max(maxY, localY);
        }

        // The origin is floored and the size ceilinged, so fractional pixels at the edges are
        // included.
        int x = (int)Math.Floor(minX);
        int y = (int)Math.Floor(minY);
        int width = (int)Math.Ceiling(maxX - minX);
        int height = (int)Math.Ceiling(maxY - minY);

        if (width <= 0 || height <= 0)
            return null;

        return new PixelRect(x, y, width, height);
    }

    /// <summary>
    /// Keeps the view model's container size current when layout changes.
    /// </summary>
    private void OnContainerSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        UpdateViewModelContainerSize();
    }

    private void UpdateViewModelContainerSize()
    {
        if (_viewModel != null && _imageContainer != null)
        {
            double w = _imageContainer.Bounds.Width;
            double h = _imageContainer.Bounds.Height;
            if (w <= 0) w = 260;
            if (h <= 0) h = 260;
            _viewModel.ContainerWidth = w;
            _viewModel.ContainerHeight = h;
        }
    }

    private void EnsureViewModel()
    {
        if (_viewModel == null)
        {
            // A lazy fallback for handlers that run before WireUpViewModel has seen the
            // DataContext. Unlike WireUpViewModel, it does not subscribe to PropertyChanged.
            _viewModel = DataContext as ImageCropperViewModel;
        }
        // The callback is only set when none is present, so an existing one is left alone.
        if (_viewModel != null && _viewModel.GetCropRectCallback == null)
        {
            _viewModel.GetCropRectCallback = ComputeSourceCropRect;
        }
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        EnsureViewModel();
        // Refreshes the zoom bounds before a drag so the clamp limits match the current layout.
        EnforceMinZoom();
        var (dispW, dispH) = GetDisplayedImageSize();
        double curScale = _scaleTransform?.ScaleX ?? 0;
        // The logged max values are how far the image centre may move each way: half the scaled
        // displayed size minus the 100-pixel half crop.
        Console.WriteLine($"[PanStart] scale={curScale:F2} sliderValue={_zoomSlider?.Value:F2} displayed=({dispW:F0}x{dispH:F0}) maxX={Math.Max(0, dispW / 2 * curScale - 100):F0} maxY={Math.Max(0, dispH / 2 * curScale - 100):F0}");
        if (_imageContainer != null)
        {
            _isPanning = true;
            _lastPoint = e.GetPosition(_imageContainer);
            // Capturing to the container keeps move events coming, in container coordinates, while
            // the pointer leaves the control during a drag.
            e.Pointer.Capture(_imageContainer);
            e.Handled = true;
        }
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!_isPanning || _imageContainer == null) return;

        var point = e.GetPosition(_imageContainer);
        var delta = point - _lastPoint;

        if (_translateTransform != null)
        {
            // The raw delta is applied first and then clamped, so dragging past an edge leaves the
            // image stopped at the boundary.
            _translateTransform.X += delta.X;
            _translateTransform.Y += delta.Y;
        }

        EnsureViewModel();
        ClampTranslation();

        // The raw pointer position is stored even when clamping absorbed the move, so reversing
        // direction moves the image at once.
        _lastPoint = point;
        e.Handled = true;
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (_isPanning)
        {
            _isPanning = false;
            // Releasing capture lets other controls receive pointer events again.
            e.Pointer.Capture(null);
            e.Handled = true;
        }
    }
}
