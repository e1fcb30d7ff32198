
namespace WelvoRix.Core;

/// <summary>
/// This class contains the render info that is used to display
/// incoming Remote Video, and the locally captured Video. 
/// </summary>
public class VideoRenderInfo
{
    /// <summary>
    /// Identifies which call these two renderers belong to, so video can be matched to the right
    /// call.
    /// </summary>
    public int CallId;
    public RenderInfo _localrender;
    public RenderInfo _remoterender;

    public VideoRenderInfo(RenderInfo local, RenderInfo remote, int callIdentifier) {
        _localrender = local;
        _remoterender = remote;
        CallId = callIdentifier;
    }
}
