/*
 * Implements the IPermissions contract with methods that have no effect: every request, grant,
 * check and settings call returns at once, and every status query reports false, so callers see
 * each permission as not granted.
 */
using System.Threading.Tasks;
using welvorix.services.interfaces;

namespace welvorix.avalonia.dummy
{
    public class DummyPermissions:IPermissions
    {
        public DummyPermissions(){}


        public void SetFullScreenOverlayPermission(){}
        /// <summary>
        /// Both this and CheckAnyPermissionNotGranted return false, so a caller branching on either
        /// one takes its false path.
        /// </summary>
        public bool CheckAnyPermissionGranted() { return false; }
        public bool CheckAnyPermissionNotGranted() { return false; }
        public void CheckMicPermission() {}
        public void CheckContactsPermission() {}
        public void CheckNotificationsPermission(int code) {}
        public void CheckCameraPermission() {}
        public void CheckNearbyDevicesPermission() {}
        public void CheckBluettoothPermission() {}
        public bool GetMicPermissonStatus() { return false; }
        public void ShowPermissionsSettings() {}
        public bool GetCameraPermissonStatus() { return false; }
        public bool GetContactsPermissonStatus() { return false; }
        public bool GetNotificationsPermissonStatus() { return false; }
        public bool GetNearbyDevicesPermissonStatus() { return false; }
        public bool GetBluetoothPermissonStatus() { return false; }
        public bool GetIgnoreBatteryPermission() { return false; }
        /// <summary>
        /// Returns false boxed as an object rather than as a bool, so callers must cast it or
        /// compare it as an object.
        /// </summary>
        public object GetIgnoreBatteryPermissonStatus() { return false; }
        public bool GetFullScreenOverlayPermission() { return false; }
        public bool GetCallPhonePermissonStatus() { return false; }
        public void GrantMicPermission() {}
        public void GrantCameraPermission() {}
        /// <summary>
        /// Returns an already completed task holding false, so awaiting it never yields or prompts.
        /// </summary>
        public Task<bool> RequestCameraPermissionAsync() { return Task.FromResult(false); }
        public void GrantContactsPermission() {}
        public void GrantNotificationsPermission() {}
        public void GrantNearbyDevicesPermission() {}
        public void GrantBluetoothPermission() { }
        public void GrantCallPhonePermissionStatus() { }
        public void GrantIgnoreBatteryPermission() { }
        public void HandleNotGrantedPermissions() { }
        /// <summary>
        /// The name is ignored, and no permission is recorded as skipped.
        /// </summary>
        public void SkipPermission(string name) { }
        public void CheckLoginCameraPermission() { }
    }
}
