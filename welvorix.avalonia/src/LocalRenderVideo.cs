/*
 * Hosts a native child window inside an Avalonia control. A pluggable static Implementation can
 * create that window, and the resulting native handle is stored in a static property.
 */
using System;
using Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Rendering.Composition;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Media;
using welvorix.core;
using Avalonia;

namespace welvorix.avalonia
{
    public class LocalRenderVideo : NativeControlHost
    {
        public static INativeLocalDemoControl? Implementation { get; set; }
        public bool IsSecond { get; set; }
        public static nint Handle { get; set; }

        protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
        {
            // When Implementation is unset or returns null, the default host window is created
            // instead. The lambda passed in lets the implementation fall back to that default
            // itself.
            var control = Implementation?.CreateControl(IsSecond, parent, () => base.CreateNativeControlCore(parent))
                        ?? base.CreateNativeControlCore(parent);
            // Handle is static, so every instance overwrites it, and only the most recently
            // created control's handle is kept.
            Handle = control.Handle;
            return control;
            
        }

        protected override void DestroyNativeControlCore(IPlatformHandle control)
        {
            base.DestroyNativeControlCore(control);
        }
    }
}
