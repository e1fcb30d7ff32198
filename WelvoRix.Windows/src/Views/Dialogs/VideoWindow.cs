using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WelvoRix.Core;
using WelvoRix.Windows.ViewModels;

namespace WelvoRix.Windows.Views.Dialogs
{
    /// <summary>
    /// View of the video dialog shown in VideoWindowHolder (VideoWindowViewModel): the call's video controls.
    /// Once loaded it opens the remote video window with the local video over it and hands the windows'
    /// handles to the view model (RenderHandleNotification), as TestVideoWindow does for the test video.
    /// </summary>
    public class VideoWindow : UserControl
    {
        private readonly IEventAggregator _ea;

        public VideoWindow(IEventAggregator ea)
        {
            _ea = ea;
            Content = new VideoControls();
            Loaded += VideoWindow_Loaded;
        }

        private void VideoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The holder is named so the menu finds the call's open video window (MenuViewModel.IsWindowOpen).
            Window parent = Window.GetWindow(this);
            parent.Name = "VideoWindowHolder";

            var remote = new RemoteVideo(_ea) { Owner = parent, ShowInTaskbar = false };
            remote.Show();
            var local = new LocalVideo(_ea, remote) { Owner = remote, ShowInTaskbar = false };
            local.Show();

            nint buttons = new WindowInteropHelper(parent).Handle;
            nint localHandle = new WindowInteropHelper(local).Handle;
            var localRender = new RenderInfo { handle = localHandle, buttonshandle = buttons, width = (int)local.ActualWidth, height = (int)local.ActualHeight };
            var remoteRender = new RenderInfo { handle = new WindowInteropHelper(remote).Handle, localhandle = localHandle, buttonshandle = buttons,
                width = (int)remote.ActualWidth, height = (int)remote.ActualHeight };
            _ea.GetEvent<RenderHandleNotification>().Publish(new VideoRenderInfo(localRender, remoteRender, ((VideoWindowViewModel)DataContext).CallId));
        }
    }
}
