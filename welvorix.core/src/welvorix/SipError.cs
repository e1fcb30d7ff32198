/*
 * Enumerates SIP stack error codes with implicit values numbered from zero in declaration order,
 * so inserting a member shifts every later value.
 */
namespace WelvoRix;

/// <summary>
/// Error codes reported by the SIP stack.
/// </summary>
public enum SipError
{
    /// <summary>
    /// NO_ACCOUNT, not NO_ERROR, is value zero and therefore the default of an uninitialized
    /// SipError.
    /// </summary>
    NO_ACCOUNT,
    NO_ERROR,
    CANCELLED,
    BADALLOC,
    BADARGUMENT,
    INVALID_OPERATION,
    ALREADY_EXISTS,
    NOT_SUPPORTED,
    INUSE,
    UNKNOWN_ERROR,
    AUTHENTICATION_FAILURE,
    SIP_REDIRECTION,
    SIP_REQUEST_FAILURE,
    SIP_FORBIDDEN,
    SIP_NOT_FOUND,
    SIP_METHOD_NOT_ALLOWED,
    SIP_REQUEST_TIMEOUT,
    SIP_GONE,
    SIP_TEMPORARILY_UNAVAILABLE,
    SIP_BUSY_HERE,
    SIP_REQUEST_TERMINATED,
    SIP_SERVER_FAILURE,
    SIP_INTERNAL_SERVER_ERROR,
    SIP_GLOBAL_FAILURE,
    SIP_BUSY_EVERYWHERE,
    SIP_DECLINE,
    SIP_STACK_ERROR,
    INVALID_SDP_RECEIVED,
    INVALID_CODEC_CONFIG,
    NO_CONNECTION,
    NO_SIP_ACCOUNT,
    NOT_FOUND
}
