/*
 * Hosts a local video test: on load it opens a TestLocalVideo window owned by the hosting window
 * and keeps it over that window, below a 42-unit top band, as the host moves, resizes or changes
 * state. The child's native handle and size are published through the event aggregator on load and
 * again, as RestartLocalRender, on each RestartVideoNotification.
 */
using Prism.Events;
using WelvoRix.Core;
using System;
using System.IO.Packaging;
using System.Net.NetworkInformation;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for TestVideoWindow.xaml
    /// </summary>
    public partial class TestVideoWindow 
    {
        private Window _parent;
        private TestLocalVideo _child;
        private IEventAggregator _ea;


        public TestVideoWindow(IEventAggregator ea)
        {
            InitializeComponent();
            _ea = ea;
            Loaded += VideoWindow_Loaded;
            _ea.GetEvent<VideoResizeNotification>().Subscribe(VideoWindowResized, ThreadOption.UIThread);
            _ea.GetEvent<RestartVideoNotification>().Subscribe(RestartSendVideo, ThreadOption.UIThread);
        }

        private void VideoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _parent = Window.GetWindow(this);
            _parent.Name = "VideoWindowHolder";
            _parent.SizeChanged += VideoWindow_SizeChanged;
            _parent.StateChanged += VideoWindow_StateChanged;
            _parent.LocationChanged += VideoWindow_LocationChanged;
            
            _child = new TestLocalVideo(_ea);
            // Show runs before the handle is read below, since WindowInteropHelper.Handle stays
            // zero until the window has been shown.
            _child.Show();
            _child.ShowInTaskbar = false;
            // Ownership keeps the child above its host and minimises it along with the host.
            _child.Owner = _parent;
            ChildRelocate();

            nint handle = new WindowInteropHelper(_child).Handle;
            // Width and height are truncated to whole numbers, so 799.6 becomes 799.
            var info = new TestVideoRenderInfo(new RenderInfo {handle = handle, width = (int) _child.Width, height = (int) _child.Height});
            _ea.GetEvent<TestRenderHandleNotification>().Publish(info);
        }

        private void RestartSendVideo() {
            RenderInfo info = default(RenderInfo);
            nint handle = new WindowInteropHelper(_child).Handle;
            info.handle = handle;
            info.width = (int) _child.Width;
            info.height = (int)_child.Height;
            _ea.GetEvent<RestartLocalRender>().Publish(info);
        }

        private void VideoWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChildRelocate();
        }

        private void VideoWindow_StateChanged(object sender, EventArgs e)
        {
            ChildRelocate();
        }

        private void VideoWindow_LocationChanged(object sender, EventArgs e)
        {
            ChildRelocate();
        }

        /// <summary>
        /// Example: a host at left 100, top 50, 800 wide and 600 high gives a child 800 by 558 at
        /// (100, 92). A host under 42 high makes the height negative, WPF rejects it, and the catch
        /// leaves the child unchanged.
        /// </summary>
        private void ChildRelocate()
        {
            try {
                _child.Height = _parent.Height - 42;
                _child.Width = _parent.Width;
                _child.Left = _parent.Left;
                _child.Top = _parent.Top + 42; 
            }
            catch (Exception) {
                // ignored
            }
        }

        private void VideoWindowResized(bool max)
        {
            if (max)
            {
                _child.Left = 30;     // A bit to the right
            }
        }


    }
}
