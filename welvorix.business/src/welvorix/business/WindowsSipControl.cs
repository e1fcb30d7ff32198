// Added for the WPF program's business layer (WelvoRix.Business): the SIP control with Windows
// device selection, written from the desktop program's WindowsSipControl (welvorix.services.windows).
using WelvoRix.Core;

namespace WelvoRix.Business;

/// <summary>
/// Sends device selection and device naming to the Windows device module; each override casts
/// _deviceModule, so a null or other module makes these calls throw.
/// </summary>
public class WindowsSipControl : SipControl
{
    public override void SetPlayoutDevice(int index)
    {
        ((WindowsMediaDeviceModule)_deviceModule).SetPlayoutDevice(index);
    }

    public override void SetRecordingDevice(int index)
    {
        ((WindowsMediaDeviceModule)_deviceModule).SetRecordingDevice(index);
    }

    /// <summary>
    /// Quality comes before index, in the same order the device module and the native call take
    /// them.
    /// </summary>
    public override void SetCameraDevice(int quality, int index)
    {
        ((WindowsMediaDeviceModule)_deviceModule).SetCameraDevice(quality, index);
    }

    public override bool CreateMediaDeviceModule(DeviceChangedDelegate deviceChangedfunc)
    {
        // The media core is made first because the device module is built on it.
        if (_mediaCore == null)
        {
            CreateMediaCore();
        }
        // ??= keeps an existing module, so a second call neither replaces it nor takes the new
        // deviceChangedfunc; true is returned either way.
        _deviceModule ??= new WindowsMediaDeviceModule(_mediaCore, deviceChangedfunc);
        return true;
    }

    public override void CameraDeviceName(int index, ref WindowsDeviceInfo info)
    {
        ((WindowsMediaDeviceModule)_deviceModule).CameraDeviceName(index, ref info);
    }

    public override void PlayoutDeviceName(int index, ref WindowsDeviceInfo info)
    {
        ((WindowsMediaDeviceModule)_deviceModule).PlayoutDeviceName(index, ref info);
    }

    public override void RecordDeviceName(int index, ref WindowsDeviceInfo info)
    {
        ((WindowsMediaDeviceModule)_deviceModule).RecordDeviceName(index, ref info);
    }
}
