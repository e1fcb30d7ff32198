/*
 * Message kinds numbered from 0. Inserting a member renumbers every member after it.
 */
namespace welvorix.core;

    public enum MessageType
    {
        Normal,
        FileOfferPending,
        FileTransferAccepted,
        FileTransferDeclined,
        FileTransferFailed,
        Image,
        System,
    }
