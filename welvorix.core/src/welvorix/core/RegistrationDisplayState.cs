/*
 * Nine states numbered 0 to 8. An uninitialized field reads as NETWORK_UNAVAILABLE, not
 * NOT_REGISTERED.
 */
namespace welvorix.core;

    public enum RegistrationDisplayState
    {
        NETWORK_UNAVAILABLE,
        NOT_REGISTERED,
        UNREGISTERING,
        REGISTER_ERROR,
        REGISTERED,
        REREGISTER,
        REGISTERING,
        PUSH,
        MULTIPLE_INSTANCES_REGISTERED,
    }
