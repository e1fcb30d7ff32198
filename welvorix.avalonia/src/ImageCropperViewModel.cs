/*
 * Lets the user pick a square region of an image and returns it as a 200-by-200 PNG through the
 * event aggregator. Source bytes can arrive through ImageCropperOpenEvent, dialog parameters or
 * navigation parameters; each path stores the bytes and decodes them into SourceBitmap for
 * display. On crop, the rectangle the view supplies through GetCropRectCallback is tried first. If
 * that yields nothing, the crop is rebuilt from Scale, TranslateX/Y and the container size. The
 * result, or null on cancel, goes out on ImageCropperResultEvent. The dialog then closes through
 * RequestClose on desktop or ImageCropperCloseEvent elsewhere; closing or navigating away clears
 * the image and resets the transform.
 */
using System;
using System.IO;
using SkiaSharp;
using Avalonia;
using Avalonia.Media.Imaging;
using Prism.Commands;
using Prism.Events;
using Prism.Dialogs;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;

namespace welvorix.avalonia;

public class ImageCropperViewModel : BindableBase, IDialogAware, INavigationAware
{
    private readonly IEventAggregator _ea;
    /// <summary>
    /// These are the encoded bytes; both crop paths decode them again with SkiaSharp rather than
    /// reading pixels from SourceBitmap.
    /// </summary>
    private byte[]? _sourceImageBytes;

    // Crop and frame sizes
    private const int CropSize = 200;      // Output crop size in pixels
    private const int CropFrameSize = 200; // Frame size (same as crop)

    public DelegateCommand CropCommand { get; private set; }
    public DelegateCommand CancelCommand { get; private set; }

    private string _title = "Crop Image";
    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    private Bitmap? _sourceBitmap;
    public Bitmap? SourceBitmap
    {
        get => _sourceBitmap;
        set => SetProperty(ref _sourceBitmap, value);
    }

    private bool _isMobile;
    public bool IsMobile
    {
        get => _isMobile;
        set => SetProperty(ref _isMobile, value);
    }

    /// <summary>
    /// These are the zoom and pan applied by the view. CropWithTransform inverts them, and closing
    /// or navigating away resets them to 1, 0 and 0.
    /// </summary>
    private double _scale = 1.0;
    public double Scale
    {
        get => _scale;
        set => SetProperty(ref _scale, value);
    }

    private double _translateX;
    public double TranslateX
    {
        get => _translateX;
        set => SetProperty(ref _translateX, value);
    }

    private double _translateY;
    public double TranslateY
    {
        get => _translateY;
        set => SetProperty(ref _translateY, value);
    }

    // Container size (where the image is displayed)
    private double _containerWidth = 260;
    /// <summary>
    /// Only the fallback crop reads the container size; if the view never sets it, that crop
    /// assumes a 260 by 260 area.
    /// </summary>
    public double ContainerWidth
    {
        get => _containerWidth;
        set => SetProperty(ref _containerWidth, value);
    }

    private double _containerHeight = 260;
    public double ContainerHeight
    {
        get => _containerHeight;
        set => SetProperty(ref _containerHeight, value);
    }

    // Delegate to get crop rect from view
    public Func<PixelRect?>? GetCropRectCallback { get; set; }

    public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

    /// <summary>
    /// OnImageReceived is subscribed on the UI thread, so the Avalonia Bitmap is created there. Any
    /// platform other than Windows, macOS or Linux counts as mobile.
    /// </summary>
    public ImageCropperViewModel(IEventAggregator ea, IStringResource stringResource)
    {
        _ea = ea;
        
        // Set initial title
        Title = stringResource.GetString("CropImage") ?? "Crop Image";

        CropCommand = new DelegateCommand(ExecuteCrop);
        CancelCommand = new DelegateCommand(ExecuteCancel);

        // Detect mobile platform (no native dialog for mobile)
        IsMobile = !OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS() && !OperatingSystem.IsLinux();

        // Subscribe to image open events
        _ea.GetEvent<ImageCropperOpenEvent>().Subscribe(OnImageReceived, ThreadOption.UIThread);
    }

    private void OnImageReceived(byte[] imageBytes)
    {
        _sourceImageBytes = imageBytes;
        LoadSourceBitmap();
    }

    private void LoadSourceBitmap()
    {
        // Missing or empty bytes leave any earlier SourceBitmap in place.
        if (_sourceImageBytes == null || _sourceImageBytes.Length == 0)
            return;

        try
        {
            using var ms = new MemoryStream(_sourceImageBytes);
            SourceBitmap = new Bitmap(ms);
        }
        catch (Exception ex)
        {
            // A decode failure is only logged; SourceBitmap keeps its earlier value, and if that
            // is still null, ExecuteCrop later cancels.
            System.Console.WriteLine($"Error loading image: {ex.Message}");
        }
    }

    private void ExecuteCrop()
    {
        // Without both the bytes and a displayable bitmap there is nothing to crop, so the command
        // acts as a cancel.
        if (_sourceImageBytes == null || SourceBitmap == null)
        {
            ExecuteCancel();
            return;
        }

        try
        {
            byte[]? croppedBytes = null;

            // Get crop rect from view callback
            var cropRect = GetCropRectCallback?.Invoke();
            
            if (cropRect.HasValue)
            {
                croppedBytes = CropToRect(_sourceImageBytes, cropRect.Value, CropSize);
            }

            // Fallback to transform-based crop if rect didn't work
            if (croppedBytes == null || croppedBytes.Length == 0)
            {
                // CropToRect gives null when there is no callback result, the decode fails or the
                // rect is empty. CropWithTransform returns bytes or throws, and a throw lands in
                // the catch below.
                croppedBytes = CropWithTransform(_sourceImageBytes, CropSize);
            }

            _ea.GetEvent<ImageCropperResultEvent>().Publish(croppedBytes);
            
            // Mobile hosts close through an event, desktop dialogs through RequestClose with OK.
            if (IsMobile)
            {
                _ea.GetEvent<ImageCropperCloseEvent>().Publish(true);
            }
            else
            {
                CloseDialog("true");
            }
        }
        catch (Exception ex)
        {
            // Any failure in either crop path ends like a cancel, so subscribers receive null
            // rather than a partial result.
            Console.WriteLine($"[ImageCropper] Error cropping image: {ex.Message}");
            ExecuteCancel();
        }
    }

    private byte[]? CropToRect(byte[] sourceBytes, PixelRect srcRect, int targetSize)
    {
        using var srcBitmap = SKBitmap.Decode(sourceBytes);
        if (srcBitmap == null) return null;

        if (srcRect.Width <= 0 || srcRect.Height <= 0) return null;

        // The canvas takes the full size of the requested rect, even where the rect extends past
        // the image; any area the image does not cover stays transparent after Clear.
        var cropped = new SKBitmap(srcRect.Width, srcRect.Height, false);
        try
        {
            using (var canvas = new SKCanvas(cropped))
            {
                canvas.Clear(SKColors.Transparent);

                // This intersects the rect with the image. For rect (-20,10,100x100) on a 300x200
                // image, the copied area is (0,10)-(80,110) in the source and is drawn at
                // (20,0)-(100,100), so the left 20 columns stay transparent.
                int dstX = Math.Max(srcRect.X, 0);
                int dstY = Math.Max(srcRect.Y, 0);
                int srcX2 = Math.Min(srcRect.X + srcRect.Width, srcBitmap.Width);
                int srcY2 = Math.Min(srcRect.Y + srcRect.Height, srcBitmap.Height);
                int copyW = srcX2 - dstX;
                int copyH = srcY2 - dstY;

                if (copyW > 0 && copyH > 0)
                {
                    var subRegion = new SKRect(dstX, dstY, dstX + copyW, dstY + copyH);
                    var destRegion = new SKRect(
                        dstX - srcRect.X,
                        dstY - srcRect.Y,
                        dstX - srcRect.X + copyW,
                        dstY - srcRect.Y + copyH);
                    canvas.DrawBitmap(srcBitmap, subRegion, destRegion);
                }
            }

            // A non-square rect is stretched to the square targetSize here.
            return EncodeResized(cropped, targetSize);
        }
        finally
        {
            cropped?.Dispose();
        }
    }

    /// <summary>
    /// Resizes to a targetSize square with linear filtering and mipmaps, then encodes as PNG; a
    /// null resize result throws instead of returning empty bytes.
    /// </summary>
    private byte[] EncodeResized(SKBitmap bitmap, int targetSize)
    {
        using var resized = bitmap.Resize(new SKImageInfo(targetSize, targetSize),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
        if (resized == null)
            throw new InvalidOperationException("Failed to resize image");
        using var image = SKImage.FromBitmap(resized);
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }

    private byte[] CropWithTransform(byte[] sourceBytes, int targetSize)
    {
        using var srcBitmap = SKBitmap.Decode(sourceBytes);
        if (srcBitmap == null)
            throw new InvalidOperationException("Failed to decode image");

        double imgAspect = (double)srcBitmap.Width / srcBitmap.Height;
        double containerAspect = ContainerWidth / ContainerHeight;

        double displayWidth, displayHeight;

        // Fits the image inside the container: a shape wider than the container fills the width,
        // otherwise the height. A 520x260 image in 260x260 shows as 260x130, so both
        // display-to-source factors are 2.
        if (imgAspect > containerAspect)
        {
            displayWidth = ContainerWidth;
            displayHeight = ContainerWidth / imgAspect;
        }
        else
        {
            displayHeight = ContainerHeight;
            displayWidth = ContainerHeight * imgAspect;
        }

        // Calculate the scaling factor from displayed size to source image size
        double displayToSourceScaleX = srcBitmap.Width / displayWidth;
        double displayToSourceScaleY = srcBitmap.Height / displayHeight;

        // Container center (where the crop frame is)
        double frameCenterX = ContainerWidth / 2.0;
        double frameCenterY = ContainerHeight / 2.0;

        double imageCenter = ContainerWidth / 2.0;
        double imageCenterY2 = ContainerHeight / 2.0;

        // Frame center relative to image center
        double relFrameX = frameCenterX - imageCenter;
        double relFrameY = frameCenterY - imageCenterY2;

        // Apply inverse transform: P_frame = imageCenter + (relFrame - translate) / scale
        double pFrameX = imageCenter + (relFrameX - TranslateX) / Scale;
        double pFrameY = imageCenterY2 + (relFrameY - TranslateY) / Scale;

        // Convert from displayed image coords to actual source image coords
        // The image is centered in the container at (ContainerWidth/2, ContainerHeight/2)
        // The displayed image occupies the center portion of the container
        double displayOffsetX = (ContainerWidth - displayWidth) / 2.0;
        double displayOffsetY = (ContainerHeight - displayHeight) / 2.0;

        double frameX_displayed = pFrameX - displayOffsetX;
        double frameY_displayed = pFrameY - displayOffsetY;

        // Convert to source image coords
        double frameX_source = frameX_displayed * displayToSourceScaleX;
        double frameY_source = frameY_displayed * displayToSourceScaleY;

        // The crop frame is 200x200 container pixels
        // At current scale, this is 200/Scale displayed pixels
        // Convert to source image pixels
        double cropSize_source = (200.0 / Scale) * displayToSourceScaleX;
        double cropSize_sourceY = (200.0 / Scale) * displayToSourceScaleY;
        double cropSize_source_min = Math.Min(cropSize_source, cropSize_sourceY);

        // Calculate top-left corner of crop region
        int cropX = (int)(frameX_source - cropSize_source_min / 2.0);
        int cropY = (int)(frameY_source - cropSize_source_min / 2.0);
        int cropSize = (int)cropSize_source_min;

        // Clamp to image bounds
        cropX = Math.Max(0, Math.Min(cropX, srcBitmap.Width - cropSize));
        cropY = Math.Max(0, Math.Min(cropY, srcBitmap.Height - cropSize));
        cropSize = Math.Min(cropSize, Math.Min(srcBitmap.Width - cropX, srcBitmap.Height - cropY));

        // A side of zero or less, such as a sub-pixel size truncated by the int cast, falls back
        // to the largest centred square.
        if (cropSize <= 0)
        {
            // Fallback to center crop
            cropSize = Math.Min(srcBitmap.Width, srcBitmap.Height);
            cropX = (srcBitmap.Width - cropSize) / 2;
            cropY = (srcBitmap.Height - cropSize) / 2;
        }

        // Create cropped bitmap
        using var croppedBitmap = new SKBitmap(cropSize, cropSize, false);
        using (var canvas = new SKCanvas(croppedBitmap))
        {
            var sourceRegion = new SKRect(cropX, cropY, cropX + cropSize, cropY + cropSize);
            var destRegion = new SKRect(0, 0, cropSize, cropSize);
            canvas.DrawBitmap(srcBitmap, sourceRegion, destRegion);
        }

        return EncodeResized(croppedBitmap, targetSize);
    }

    private void ExecuteCancel()
    {
        // A null result tells subscribers the crop was abandoned; every cancel path publishes it
        // before closing, including errors and a missing image.
        _ea.GetEvent<ImageCropperResultEvent>().Publish(null);
        
        if (IsMobile)
        {
            _ea.GetEvent<ImageCropperCloseEvent>().Publish(false);
        }
        else
        {
            CloseDialog("false");
        }
    }

    protected virtual void CloseDialog(string parameter)
    {
        var res = parameter?.ToLower() == "true" ? ButtonResult.OK : ButtonResult.Cancel;
        RaiseRequestClose(new DialogResult(res));
    }

    public virtual void RaiseRequestClose(IDialogResult dialogResult)
    {
        RequestClose.Invoke(dialogResult);
    }

    public virtual bool CanCloseDialog() => true;

    /// <summary>
    /// Disposes the bitmap and resets zoom and pan so a reused instance starts blank;
    /// OnNavigatedFrom does the same clean-up.
    /// </summary>
    public virtual void OnDialogClosed()
    {
        // Clean up resources
        SourceBitmap?.Dispose();
        SourceBitmap = null;
        _sourceImageBytes = null;
        
        // Reset transforms
        Scale = 1.0;
        TranslateX = 0.0;
        TranslateY = 0.0;
    }

    public virtual void OnDialogOpened(IDialogParameters parameters)
    {
        // If there is no imageBytes parameter, any image received earlier through
        // ImageCropperOpenEvent stays loaded.
        if (parameters.TryGetValue<byte[]>("imageBytes", out var imageBytes))
        {
            _sourceImageBytes = imageBytes;
            LoadSourceBitmap();
        }
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (navigationContext.Parameters.TryGetValue<byte[]>("imageBytes", out var imageBytes))
        {
            _sourceImageBytes = imageBytes;
            LoadSourceBitmap();
        }
    }

    /// <summary>
    /// Returning true makes Prism navigation reuse this existing instance rather than create a new
    /// one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Clean up resources when navigating away
        SourceBitmap?.Dispose();
        SourceBitmap = null;
        _sourceImageBytes = null;
        
        // Reset transforms
        Scale = 1.0;
        TranslateX = 0.0;
        TranslateY = 0.0;
    }
}

// Event classes for image cropper navigation
public class ImageCropperOpenEvent : PubSubEvent<byte[]> { }
/// <summary>
/// Carries the PNG bytes of a successful crop, or null after any cancel or failure.
/// </summary>
public class ImageCropperResultEvent : PubSubEvent<byte[]?> { }
/// <summary>
/// Published only on mobile: true after a crop, false after a cancel.
/// </summary>
public class ImageCropperCloseEvent : PubSubEvent<bool> { }
