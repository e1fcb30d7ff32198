/*
 * Push server entry with a region and domain, tied to its owning Config through ConfigId and
 * Parent.
 */
#nullable disable

namespace welvorix.core;

public class PushServer
{
    public int Id { get; set; }
    public string Region { get; set; } = string.Empty;
    public string Domain { get; set; } = string.Empty;
    public int ConfigId { get; set; }   // foreign key
    public Config Parent { get; set; }  // navigation property
}
