using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.OpenGL;
using Avalonia.VisualTree;
using Avalonia.Platform;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using welvorix.core;
using welvorix.services.interfaces;

#if WINDOWS
using SkiaSharp;
using Avalonia.Media.Imaging;
#endif

namespace welvorix.avalonia
{
    public partial class VideoWindow : Window, IDialogWindow
    {

        public VideoWindow(IEventAggregator ea, ILogger<VideoWindow> log )
        {
            InitializeComponent();
            var container = ContainerLocator.Container;

            if (OperatingSystem.IsMacOS())
            {
                _nativeVideoService = container.Resolve<INativeVideoService>();
            }
            _ea = ea;
            _log = log;
            SizeChanged += SizeChangedHandler;

            ea.GetEvent<VideoWindowResize>().Subscribe(SetNewVideoSize, ThreadOption.UIThread);

        }

        void SetNewVideoSize(VideoSize size)
        {
            isProgrammaticResize = true;

            _aspectRatio = (double)size.Width / (double)size.Height;

            if (OperatingSystem.IsWindows())
            {
                if (size.Width > 1000 || size.Height > 1000)
                {
                    Width = size.Width/2;
                    MinWidth = size.Width / 2;
                    Height = size.Height / 2;
                    MinHeight = size.Height / 2;
                }
                else
                {
                    Width = size.Width;
                    MinWidth = size.Width;
                    Height = size.Height;
                    MinHeight = size.Height;
                }
            }
            else if (OperatingSystem.IsMacOS())
            {
                var platformHandle = TryGetPlatformHandle();
                if (platformHandle != null)
                {
                    var viewHandle = platformHandle.Handle;
                    _nativeVideoService.InitiateResize(viewHandle, size, _aspectRatio);
                }
            }

            _log.LogInformation("Width : " + size.Width.ToString() + " Height: " + size.Height.ToString());

            isProgrammaticResize = false;
        }

        private void SizeChangedHandler(object? sender, SizeChangedEventArgs e)
        {

            Window? window = sender as Window;

            if (window != null && !isProgrammaticResize)
            {
                if (e.NewSize.Width < MIN_VIDEO_WINDOW_WIDTH)
                {
                    double newHeight = MIN_VIDEO_WINDOW_WIDTH / _aspectRatio;

                    window.Width = MIN_VIDEO_WINDOW_WIDTH;
                    window.Height = newHeight;
                }
                else if (e.NewSize.Width < e.NewSize.Height)
                {
                    double newWidth = e.NewSize.Width;
                    double newHeight = e.NewSize.Width / _aspectRatio;

                    window.Width = newWidth;
                    window.Height = newHeight;
                }
                else
                {

                    double newWidth = e.NewSize.Height * _aspectRatio;
                    double newHeight = e.NewSize.Height;

                    window.Width = newWidth;
                    window.Height = newHeight;
                }
                _ea.GetEvent<VideoButtonsResize>().Publish(new VideoSize((int)window.Width, (int)window.Height));
                _ea.GetEvent<SetVideoWindowSize>().Publish(new VideoSize((int)window.Width, (int)window.Height));

            }

        }


        public IDialogResult? Result { get; set; }
        double MIN_VIDEO_WINDOW_WIDTH = 480.0;

        private IEventAggregator _ea;
        private ILogger<VideoWindow> _log;
        private INativeVideoService _nativeVideoService;
        private double _aspectRatio = 4.0 / 3.0;
        bool isProgrammaticResize = false;
      
    }
}
