namespace welvorix.core;

/// <summary>
/// Represents the parameters used to initialize a SIP SDK video test
/// Used by AppExecutionManager to call WelvoRixAppAPI.SetVideoTestParameters
/// </summary>
public class TestVideoRenderInfo
{
    /// <summary>
    /// The local RenderInfo from PairRenderSurfaces()
    /// Passed through from ViewModel → AppManager → SDK C++
    /// </summary>
    public RenderInfo _localrender;

    /// <summary>
    /// The local surface is the only one passed, because a video test renders no remote stream.
    /// </summary>
    public TestVideoRenderInfo(RenderInfo local)
    {
        _localrender = local;                            // store the RenderInfo from PairRenderSurfaces()
    }
}
