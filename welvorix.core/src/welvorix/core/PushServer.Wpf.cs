/*
 * A push server entry giving region and domain, linked to its owning Config by ConfigId and
 * Parent.
 */
namespace WelvoRix.Core
{
    public class PushServer
    {
        public int    Id       { get; set; }
        public int    ConfigId { get; set; }
        public Config Parent   { get; set; }
        public string Region    { get; set; }
        public string Domain   { get; set; }
    }
}
