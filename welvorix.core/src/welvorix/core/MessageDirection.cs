/*
 * Two message directions, with Incoming as 0 and Outgoing as 1.
 */
namespace welvorix.core;

    public enum MessageDirection
    {
        Incoming,
        Outgoing
    }
