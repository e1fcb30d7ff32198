/*
 * Declares how the app checks, requests and reads the state of device permissions: microphone,
 * camera, contacts, notifications, nearby devices, Bluetooth, phone calls, battery optimisation
 * and full-screen overlay. It also opens permission settings and skips a permission by name.
 */
namespace welvorix.services.interfaces;

public interface IPermissions
{
    void SetFullScreenOverlayPermission();
    bool CheckAnyPermissionGranted();
    bool CheckAnyPermissionNotGranted();
    void CheckMicPermission();
    void CheckContactsPermission();
    /// <summary>
    /// This is the only Check method that takes an argument, an int code supplied by the caller.
    /// </summary>
    void CheckNotificationsPermission(int code);
    void CheckCameraPermission();
    void CheckLoginCameraPermission();
    void CheckNearbyDevicesPermission();
    void CheckBluettoothPermission();
    bool GetMicPermissonStatus();
    void ShowPermissionsSettings();
    bool GetCameraPermissonStatus();
    bool GetContactsPermissonStatus();
    bool GetNotificationsPermissonStatus();
    bool GetNearbyDevicesPermissonStatus();
    bool GetBluetoothPermissonStatus();
    bool GetIgnoreBatteryPermission();
    /// <summary>
    /// This returns object rather than bool, so callers must inspect or cast the result.
    /// </summary>
    object GetIgnoreBatteryPermissonStatus();
    bool GetFullScreenOverlayPermission();
    bool GetCallPhonePermissonStatus();
    void GrantMicPermission();
    void GrantCameraPermission();
    /// <summary>
    /// This is the only asynchronous member; its bool result comes back through the Task.
    /// </summary>
    System.Threading.Tasks.Task<bool> RequestCameraPermissionAsync();
    void GrantContactsPermission();
    void GrantNotificationsPermission();
    void GrantNearbyDevicesPermission();
    void GrantBluetoothPermission();
    void GrantCallPhonePermissionStatus();
    void GrantIgnoreBatteryPermission();
    void HandleNotGrantedPermissions();
    void SkipPermission(string name);
}
