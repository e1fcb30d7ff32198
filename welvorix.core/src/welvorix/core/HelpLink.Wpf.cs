/*
 * Describes one titled help link that belongs to a Config, referenced both by ConfigId and by the
 * Parent object.
 */
namespace WelvoRix.Core
{
    // Online help linkages
    public class HelpLink
    {
        public int Id { get; set; }
        public int ConfigId { get; set; }
        public Config Parent { get; set; }
        public string Title { get; set; }

        public string Link { get; set; }
    }
}
