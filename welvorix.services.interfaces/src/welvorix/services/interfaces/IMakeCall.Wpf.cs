/*
 * Contract for placing calls; cc and uuid are optional and default to null.
 */
using System;

namespace WelvoRix.Services.Interfaces
{
    public interface IMakeCall
    {
        void SetCallControl(ICallControl callControl);
        void DialNumber(string calledParty, string label, Guid contactId, string unstrippedNumber, bool transfer, bool video, CallCollection cc = null, string uuid = null);
    }
}
