/*
 * When loaded, prepares the platform's controls for the view model's call. It then sends the
 * background service a StartVideoRender event that points at the native handle MobileRenderVideo
 * last stored.
 */
using System;
using Avalonia.Controls;
using Prism.Ioc;

namespace welvorix.avalonia
{
    public partial class MobileVideo : UserControl
    {
        public MobileVideo()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                var backgroundService = Prism.Ioc.ContainerLocator.Container.Resolve<core.IBackgroundService>();
                var handle = MobileRenderVideo.Handle;
                // DataContext must already be a MobileVideoViewModel at load, or the cast throws.
                var vm = (MobileVideoViewModel)DataContext!;
                Console.WriteLine($"MobileVideo.Loaded: callId={vm.CallId} handle=0x{handle:X}");
                var renderInfo = new core.RenderInfo { };
                renderInfo.handle = handle;
                renderInfo.CallId = vm.CallId;
                MobileRenderVideo.Implementation?.SetupControls(vm.CallId);
                // The first RenderInfo is empty, and the second carries the handle and CallId.
                var windowInfo = new core.VideoRenderInfo(new core.RenderInfo { }, renderInfo, vm.CallId);
                var startVideoEvent = new core.Events.StartVideoRender(vm.CallId, windowInfo);
                backgroundService.SendCallEvent(startVideoEvent);
            };
        }
    }
}
