/*
 * Icon states numbered 0 to 4. None comes last, so default(OverlayIconType) is Registered, not
 * None.
 */
namespace welvorix.core;

    public enum OverlayIconType
    {
        Registered,
        NotRegistered,
        Voicemail,
        MissedCall,
        None
    }
