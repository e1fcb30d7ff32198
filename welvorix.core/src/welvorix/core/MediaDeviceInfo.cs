/*
 * Describes a media device by id, display name and index. The index defaults to -1, and ToString
 * returns the name for list display.
 */
using System.Threading.Channels;

namespace welvorix.core;

public class MediaDeviceInfo
{
    public string UniqueId { get; set; } = "";
    public string DeviceName { get; set; } = "";
    public int MediaIndex { get; set; } = -1;

    public bool DefaultDevice;

    public override string ToString()
    {
        return DeviceName;
    }
}
