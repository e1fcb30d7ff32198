/*
 * Device-selection layer over the native media module. Each method passes its arguments, together
 * with the handle held by the MediaDeviceModule base, straight to the matching
 * WindowsMediaModuleNative call. The three name methods fill a caller-owned WindowsDeviceInfo by
 * reference for the device at an index. The setters choose the playout device, the recording
 * device, both audio devices at once, or a camera with a quality level. No index is checked or
 * cached here.
 */
using welvorix.business;
using welvorix.core;


namespace welvorix.services.windows
{
    /// <summary>
    /// Media device module that passes device selection on to the native media module
    /// </summary>
    public class WindowsMediaDeviceModule : MediaDeviceModule
    {
        public WindowsMediaDeviceModule(MediaCore mediaCore, DeviceChangedDelegate deviceChangedfunc)
            : base(mediaCore, deviceChangedfunc)
        {

        }

        #region Device selection

        public void PlayoutDeviceName(int index, ref WindowsDeviceInfo info)
        {
            WindowsMediaModuleNative.PlayoutDeviceName(handle, index, ref info);
        }

        public void CameraDeviceName(int index, ref WindowsDeviceInfo info)
        {
            WindowsMediaModuleNative.CameraDeviceName(handle, index, ref info);
        }

        public void RecordDeviceName(int index, ref WindowsDeviceInfo info)
        {
            WindowsMediaModuleNative.RecordingDeviceName(handle, index, ref info);
        }

        public void SetPlayoutDevice(int index)
        {
            WindowsMediaModuleNative.SetPlayoutDevice(handle, index);
        }

        public void SetRecordingDevice(int index)
        {
            WindowsMediaModuleNative.SetRecordingDevice(handle, index);
        }

        /// <summary>
        /// Selects both audio devices in one native call; note that the capture index comes before
        /// the playout index.
        /// </summary>
        public void SetAudioDevices(int captureIndex, int playoutIndex)
        {
            WindowsMediaModuleNative.SetAudioDevices(handle, captureIndex, playoutIndex);
        }

        public void SetCameraDevice(int quality, int index)
        {
            WindowsMediaModuleNative.SetCameraDevice(handle, quality, index);
        }

        #endregion
    }
}
