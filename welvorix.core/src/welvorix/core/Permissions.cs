/*
 * Holds integer request codes for permission requests, so that a returned result can be matched to
 * the request that raised it. All seventeen values are distinct.
 */
namespace welvorix.core;

public class Permissions
{
    /// <summary>
    /// Settings screen requests use 112 to 119, and camera login stands apart at 130.
    /// </summary>
    public static int CAMERA_LOGIN_PERMISSIONS_REQUEST_CODE = 130;
    public static int BATTERY_OPTIMISATIONS_PERMISSIONS_REQUEST_CODE = 119;
    public static int CALL_PHONE_PERMISSIONS_REQUEST_CODE = 118;
    public static int CAMERA_SETTINGS_PERMISSIONS_REQUEST_CODE = 117;
    public static int CONTACTS_SETTINGS_PERMISSIONS_REQUEST_CODE = 116;
    public static int MIC_SETTINGS_PERMISSIONS_REQUEST_CODE = 115;
    public static int DEVICES_SETTINGS_PERMISSIONS_REQUEST_CODE = 114;
    public static int NOTIFICATIONS_SETTINGS_PERMISSIONS_REQUEST_CODE = 113;
    public static int BLUETOOTH_SETTINGS_PERMISSIONS_REQUEST_CODE = 112;

    /// <summary>
    /// Startup requests use 104 to 111 in the same permission order, each eight below its settings
    /// counterpart, such as battery 119 and 111 or bluetooth 112 and 104.
    /// </summary>
    public static int BATTERY_OPTIMISATIONS_STARTUP_PERMISSIONS_REQUEST_CODE = 111;
    public static int CALL_PHONE_STARTUP_PERMISSIONS_REQUEST_CODE = 110;
    public static int CAMERA_STARTUP_PERMISSIONS_REQUEST_CODE = 109;
    public static int CONTACTS_STARTUP_PERMISSIONS_REQUEST_CODE = 108;
    public static int MIC_STARTUP_PERMISSIONS_REQUEST_CODE = 107;
    public static int DEVICES_STARTUP_PERMISSIONS_REQUEST_CODE = 106;
    public static int NOTIFICATIONS_STARTUP_PERMISSIONS_REQUEST_CODE = 105;
    public static int BLUETOOTH_STARTUP_PERMISSIONS_REQUEST_CODE = 104;
}
