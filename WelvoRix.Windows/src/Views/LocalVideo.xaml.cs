/*
 * Keeps a video window placed near the bottom-left of its parent window, moving it whenever a
 * VideoResizeNotification arrives on the UI thread.
 */
using System;
using System.Windows;
using Microsoft.Extensions.Logging;
using Prism.Events;
using WelvoRix.Core;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// The interaction logic for LocalVideo.xaml
    /// </summary>
    public partial class LocalVideo : Window
    {
        private IEventAggregator _ea;
        private Window _parent;

        public LocalVideo(IEventAggregator ea, Window parent)
        {
            InitializeComponent();

            _ea = ea;
            _parent = parent;
            _ea.GetEvent<VideoResizeNotification>().Subscribe(VideoWindowResized, Prism.Events.ThreadOption.UIThread);
        }

        private void VideoWindowResized(bool max)
        {
            // Top is the parent's Height minus 120, so a parent 700 high gives 580; the max
            // argument is not used.
            Top = 0 + _parent.Height - 120;
            Left = 30;
        }
    }
}
