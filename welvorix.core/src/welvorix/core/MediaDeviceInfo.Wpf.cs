/*
 * Describes one media device, defaulting to index -1 with an empty name and id.
 */
namespace WelvoRix.Core
{
    public class MediaDeviceInfo
    {
        public int MediaIndex { get; set; } = -1;
        public string UniqueId { get; set; } = "";
        public string DeviceName { get; set; } = "";

        public bool DefaultDevice;
    }

}
