/*
 * Four modes numbered 0 to 3 in declaration order, with All as the default value.
 */
namespace welvorix.core;

    public enum MessageMode
    {
        All,
        IM,
        SMS,
        Rooms
    }
