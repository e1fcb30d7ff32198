/*
 * Pairs a call mode with the call collection it applies to and optional display info.
 */
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public enum CallMode {CALL = 0, TRANSFER, ATTENDEDTRANSFER, FORWARDING, InActive};

    public struct CallModeDetails
    {
        public CallMode Mode;
        public CallDisplayInfo Info;
        public CallCollection Call;

        /// <summary>
        /// Info defaults to null when omitted.
        /// </summary>
        public CallModeDetails(CallMode mode, CallCollection call, CallDisplayInfo info = null)
        {
            Call = call;
            Mode = mode;
            Info = info;
        }
    }
}
