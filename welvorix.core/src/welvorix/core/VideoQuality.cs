/*
 * Pairs a display name with a tag string for one video quality choice; both stay settable after
 * construction.
 */
namespace welvorix.core
{
    public class VideoQuality
    {
        public string Name { get; set; }   // e.g. "640 × 480 (VGA 4:3)"
        public string Tag { get; set; }    // "640x480" — unchanged

        public VideoQuality(string name, string tag)
        {
            Name = name;
            Tag = tag;
        }
    }

}
