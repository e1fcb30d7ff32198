/*
 * Subscribes to VideoResizeNotification on the UI thread with a handler that changes nothing;
 * TestVideoWindow creates this window, keeps it over its own host and passes on its native handle
 * for rendering.
 */
using Prism.Events;
using WelvoRix.Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelvoRix.Windows.Views {
    /// <summary>
    /// Interaction logic for TestLocalVideo.xaml
    /// </summary>
    public partial class TestLocalVideo {
        private IEventAggregator _ea;
        private Window _parent;

        public TestLocalVideo(IEventAggregator ea) {
            InitializeComponent();
            _ea = ea;

            _ea.GetEvent<VideoResizeNotification>().Subscribe(VideoWindowResized, ThreadOption.UIThread);
        }

        private void VideoWindowResized(bool max) {

        }
    }
}
