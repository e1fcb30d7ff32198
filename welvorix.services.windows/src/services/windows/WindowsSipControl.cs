using welvorix.business;
using welvorix.avalonia;
using welvorix.core;

namespace welvorix.services.windows;

/// <summary>
/// Windows device selection; each call casts _deviceModule to WindowsMediaDeviceModule and needs
/// CreateMediaDeviceModule to have run first.
/// </summary>
public class WindowsSipControl : SipControl
{
    public WindowsSipControl() {
    }

    public override void SetPlayoutDevice(int index)
    {
        ((WindowsMediaDeviceModule)this._deviceModule!).SetPlayoutDevice(index);

    }

    public override void SetRecordingDevice(int index)
    {
        ((WindowsMediaDeviceModule)this._deviceModule!).SetRecordingDevice(index);
    }

    public void SetAudioDevices(int captureIndex, int playoutIndex) {
        ((WindowsMediaDeviceModule)this._deviceModule!).SetAudioDevices(captureIndex, playoutIndex);

    }

    public override void SetCameraDevice(int quality, int index)
    {
        ((WindowsMediaDeviceModule)this._deviceModule!).SetCameraDevice(quality, index);
    }

    /// <summary>
    /// Creates the media core when missing, then the device module only once; later calls return
    /// true and keep the first deviceChangedfunc.
    /// </summary>
    public override bool CreateMediaDeviceModule(DeviceChangedDelegate deviceChangedfunc)
    {
        if (_mediaCore == null)
        {
            base.CreateMediaCore();
        }
        
        if (_deviceModule != null)
        {
            return true;
        }
        _deviceModule = new WindowsMediaDeviceModule(_mediaCore!, deviceChangedfunc);
        if (_deviceModule != null)
        {
            return true;
        }
        return false;
    }

    /**
        * This function returns the display name of the camera which is to be used.
        *
        *  @param index is the index of the camera device
        *  @param info Pointer to a WindowsDeviceInfo structure populated with the
        *         name of the camera
        */
    public override void CameraDeviceName(int index, ref WindowsDeviceInfo info)
    {
        ((WindowsMediaDeviceModule)this._deviceModule!).CameraDeviceName(index, ref info);
    }

    /**
        * This function returns the display name of the playout device which is to be used.
        *
        *  @param index is the index of the playout device
        *  @param info Pointer to a WindowsDeviceInfo structure populated with the
        *         name of the device
        */
    public override void PlayoutDeviceName(int index, ref WindowsDeviceInfo info)
    {
        ((WindowsMediaDeviceModule)this._deviceModule!).PlayoutDeviceName(index, ref info);
    }

    /**
        * This function returns the display name of the record device which is to be used.
        *
        *  @param index is the index of the record device
        *  @param info Pointer to a WindowsDeviceInfo structure populated with the
        *         name of the device
        */
    
    public override void RecordDeviceName(int index, ref WindowsDeviceInfo info)
    {
        ((WindowsMediaDeviceModule)this._deviceModule!).RecordDeviceName(index, ref info);
    }

}
