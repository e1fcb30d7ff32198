/*
 * Dials a number with optional transfer, video, CallCollection and uuid arguments; SetCallControl
 * supplies its ICallControl.
 */
using System;
namespace welvorix.services.interfaces
{
public interface IMakeCall
{
	void SetCallControl(ICallControl callControl);
	void DialNumber(string calledParty, string label, Guid contactId, string unstrippedNumber, bool transfer = false, bool video = false, CallCollection cc=null, string uuid=null);
}
}
