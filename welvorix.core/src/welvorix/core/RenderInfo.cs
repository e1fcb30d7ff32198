// Added for the WPF program's core (WelvoRix.Core): the window handles and size one video
// renderer draws into, as the callers fill them in.
namespace WelvoRix.Core;

public struct RenderInfo
{
    public int CallId;
    public IntPtr handle;
    public IntPtr localhandle;
    public IntPtr buttonshandle;
    public int width;
    public int height;
}
