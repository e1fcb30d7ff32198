namespace welvorix.core;

/// <summary>
/// Device description filled by the native engine; WindowsDeviceInfo and MacOSDeviceInfo are its forms.
/// </summary>
public interface DeviceInfo
{
}
