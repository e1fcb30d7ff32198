using Avalonia.Controls;
using Avalonia.Platform;

namespace welvorix.avalonia
{
    /// <summary>
    /// Surface for the far end's video: a native child window whose handle the engine renders into.
    /// </summary>
    public class RenderVideo : NativeControlHost
    {
        public static nint Handle { get; set; }

        protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
        {
            var control = base.CreateNativeControlCore(parent);
            Handle = control.Handle;
            return control;
        }
    }
}
