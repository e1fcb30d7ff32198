/*
 * Hosts a call's video area: it captures native window handles, opens a separate local-video
 * dialog on Windows, and asks the background service to start rendering. When the control is
 * attached, it stores its top-level window; when loaded, it reads the call id from the view model,
 * records the remote render handle and opens the local dialog. When the LocalVideoWindowActive
 * event fires, OnLocalVideoReady builds local and remote RenderInfo and sends StartVideoRender.
 * That handler uses the call id and handle set in Loaded. Dragging with the pointer moves the
 * parent window.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Prism.Dialogs;
using Prism.Events;
using welvorix.core;
using static welvorix.core.Events;


namespace welvorix.avalonia;


public partial class VideoControls: UserControl
{
    /// <summary>
    /// Set when attached to the visual tree and passed to the local-video dialog as its "Window"
    /// parameter.
    /// </summary>
    Window videowin;
    bool _mouseDownForWindowMoving = false;
    /// <summary>
    /// Pointer position relative to this control at press time; the drag offset is measured from
    /// it.
    /// </summary>
    private PointerPoint _originalPoint;

    private IBackgroundService  _backgroundService;
    private IDialogService _dialogService;
    private IEventAggregator   _ea;

    /// <summary>
    /// Stops Loaded from opening a second local-video dialog; the dialog callback clears it.
    /// </summary>
    bool localOpen = false;
    
    /// <summary>
    /// Latest ratio from RemoteVideoAspectRatioChanged, 4:3 until one arrives.
    /// </summary>
    double _aspectRatio = 4.0 / 3.0;
    
    int _callId;

    nint _remoteHandle;
    
    
    public VideoControls(IBackgroundService backgroundService, IDialogService dialogService, IEventAggregator ea)
    {
        InitializeComponent();

        _backgroundService = backgroundService;
        _dialogService = dialogService;
        _ea = ea;

        // UIThread delivery lets both handlers touch controls directly.
        _ea.GetEvent<RemoteVideoAspectRatioChanged>().Subscribe(AspectRatioChanged, ThreadOption.UIThread);

        _ea.GetEvent<LocalVideoWindowActive>().Subscribe(OnLocalVideoReady, ThreadOption.UIThread);
        
        AttachedToVisualTree += VlcPreviewWindow_AttachedToVisualTree;

        this.Loaded += (sender, args) =>
        {
            // The cast throws InvalidCastException if DataContext is not a VideoControlsViewModel.
            var control = (VideoControls)sender;
            var vm = (VideoControlsViewModel)control.DataContext;

            _callId = vm.CallId;


            CallDisplayInfo localInfo = vm.Info;
            
            
            // Stored here because OnLocalVideoReady, which runs on a later event, needs it.
            _remoteHandle = RenderVideo.Handle;
            
            // Show the local video window
            if (OperatingSystem.IsWindows() && !localOpen)
            {
                localOpen = true;
                ShowLocalVideoView(_callId, videowin);
            }
        };
        
    }
    
    /// <summary>
    /// Set up rendering for both local and remote videos
    /// </summary>
    /// <param name="render"></param>
    private void OnLocalVideoReady(RenderInfo render)
    {
        // Local render handle:
        
        // Windows render handle from child window
        IntPtr localHandle = LocalRenderVideo.Handle;
                
        // Linux render handle from core
        IntPtr coreHandle = render.localhandle;
                
        // Pack the video render infos together
        RenderInfo localInfo = new RenderInfo();
        
        // Separate the video handle for windows and linux:
        if (OperatingSystem.IsWindows())
        {
            // On Windows the local video draws into this control's own child handle.
            localInfo.handle = localHandle;
        }
        else
        {
            // On other platforms the handle comes from the core through the event.
            localInfo.handle = coreHandle;
        }

        localInfo.CallId = _callId;
                
        // Size of the local and remote video
        if (OperatingSystem.IsWindows())
        {
            // Local rendering for windows
            localInfo.width = 100;
            localInfo.height = 100;
        }
        else
        {
            // Local rendering for linux
            localInfo.width = 640;
            localInfo.height = 480;
        }
                        
        // The remote info also carries the core's local handle, so the receiver gets both handles
        // in one object.
        RenderInfo remoteInfo = new RenderInfo();
        remoteInfo.handle = _remoteHandle;
        remoteInfo.localhandle = coreHandle;
        remoteInfo.CallId = _callId;
        remoteInfo.width = 640;
        remoteInfo.height = 480;
                

        // Ask the background service to start rendering the video
        VideoRenderInfo info = new VideoRenderInfo(localInfo, remoteInfo, _callId);
        var videomessage = new StartVideoRender(_callId, info);
        // The background service forwards the request; nothing here waits for the result.
        _backgroundService.SendCallEvent(videomessage);
    }
    
    private void InputElement_OnPointerMoved(object sender, PointerEventArgs e) 
    {
        
        // The parent is cast before the drag check, so a non-Window parent throws even when not
        // dragging.
        var win =  (Window)this.Parent;

        if (!_mouseDownForWindowMoving) 
            return;
        
        var currentPoint = e.GetCurrentPoint(this);
        
        // With a press at (10,10) and the pointer now at (25,5), the window moves by +15, -5
        // pixels.
        win.Position = new PixelPoint(win.Position.X + (int)(currentPoint.Position.X - _originalPoint.Position.X),
            win.Position.Y + (int)(currentPoint.Position.Y - _originalPoint.Position.Y));
    }

    private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        var win =  (Window)this.Parent;

        // Maximized or fullscreen windows are not dragged.
        if (win.WindowState == WindowState.Maximized || 
            win.WindowState == WindowState.FullScreen) return;
        _mouseDownForWindowMoving = true;
        _originalPoint = e.GetCurrentPoint(this);
    }

    private void InputElement_OnPointerReleased(object sender, PointerReleasedEventArgs e)
    {
        _mouseDownForWindowMoving = false;
    }

    private void AspectRatioChanged(double aspectRation)
    {
        _aspectRatio = aspectRation;
    }

    private void VlcPreviewWindow_AttachedToVisualTree(object sender, VisualTreeAttachmentEventArgs e)
    {
        videowin = (Window)TopLevel.GetTopLevel(this)!;
    }

    
    // Method to show the second window
    private void ShowLocalVideoView(int callId, Window window)
    {
        DialogParameters p = new DialogParameters();
        p.Add("CallId", callId);
        p.Add("Window", window);
        
        // For every dialog result the callback clears localOpen, so a later Loaded can open the
        // dialog again.
        _dialogService.Show("LocalVideo", p, result =>
        {
            if (result.Result == ButtonResult.None)
            {
                localOpen = false;
            } else if (result.Result == ButtonResult.OK)
            {
                localOpen = false;
            }  else if (result.Result == ButtonResult.Cancel)
            {
                localOpen = false;
            }
            else
            {
                localOpen = false;
            }
        }, "LocalVideoHolder");
        
    }

   

}
