/*
 * Hosts a native video surface and creates it through the optional static Implementation, which
 * gets the base creation as a fallback factory. The static Handle keeps the last created surface's
 * handle, and MobileVideo reads it.
 */
using Avalonia.Controls;
using Avalonia.Platform;
using welvorix.core;
using System;

namespace welvorix.avalonia
{
    public class MobileRenderVideo : NativeControlHost
    {
        public static INativeVideoControl? Implementation { get; set; }
        public static nint Handle { get; set; }

        protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
        {
            // When Implementation is null, the base Avalonia host creates the control directly.
            var control = Implementation?.CreateControl(parent, () => base.CreateNativeControlCore(parent)) ?? base.CreateNativeControlCore(parent);
            // Handle is static, so every instance shares it. It holds whatever handle was created
            // most recently and stays zero until the first creation.
            Handle = control.Handle;
            return control;
        }

        protected override void DestroyNativeControlCore(IPlatformHandle control)
        {
            base.DestroyNativeControlCore(control);
        }
    }
}
