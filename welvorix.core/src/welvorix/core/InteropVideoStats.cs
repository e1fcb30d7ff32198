// Added for the WPF program's core (WelvoRix.Core): the engine's video statistics, laid out as
// the engine's CheckRenderRate fills them.
using System.Runtime.InteropServices;

namespace WelvoRix.Core;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct InteropVideoStats
{
    public int width;
    public int height;
    public int render_rate;
    public int network_frame_rate;
    public int callId;
}
