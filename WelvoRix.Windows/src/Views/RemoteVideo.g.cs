using WelvoRix.Core;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Prism.Events;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for RemoteVideo.xaml
    /// </summary>
    public partial class RemoteVideo
    {
        private bool _maximised;
        private IEventAggregator _ea;
        public bool Maximised
        {
            get { return _maximised; }
            set { _maximised = value; }
        }

        public RemoteVideo(IEventAggregator ea)
        {
            InitializeComponent();
            _ea = ea;
            Loaded += VideoWindow_Loaded;
            Maximised = false;
            _ea.GetEvent<VideoResizeNotification>().Subscribe(VideoWindowResized, ThreadOption.UIThread);
        }

        private void VideoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SizeChanged += VideoWindow_SizeChanged;
        }

        private void VideoWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var newHeighth = e.NewSize.Height;
            var newWidth = e.NewSize.Width;
            var oldHeight = e.PreviousSize.Height;
            var oldWidth = e.PreviousSize.Width;
        }

        private void VideoWindowResized(bool max)
        {
            if (max)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }
    }
}
