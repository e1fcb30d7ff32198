namespace welvorix.core;

/// <summary>
/// Represents the parameters used to initialize a SIP SDK video call.
/// this is used by the AppExecutionManager to call WelvoRixAppAPI.SetVideoCallParameters.
///  supports adding RenderInfo objects directly
/// </summary>
public class VideoRenderInfo
{
        /// <summary>
        /// The video window uses this id to tell calls apart, so it must be unique for each active
        /// call.
        /// </summary>
        public int CallId;  // added call id, this is used by the video window to uniquely identify the call

        // / <summary>
        // / The local RenderInfo from PairRenderSurfaces()
        // / Passed through from ViewModel → AppManager → SDK C++
        //  /</summary>
        public RenderInfo _localrender;

        // / <summary>
        // / The remote RenderInfo from PairRenderSurfaces()
        // / Passed through from ViewModel → AppManager → SDK C++
        // / </summary>
        public RenderInfo _remoterender;

       /// <summary>
       /// The argument order is local, then remote, then the call id.
       /// </summary>
       public VideoRenderInfo(RenderInfo local, RenderInfo remote, int callIdentifier)
        {
            _localrender = local;                            // store the RenderInfo from PairRenderSurfaces()
            _remoterender = remote;
            CallId = callIdentifier;
        }
 
}
