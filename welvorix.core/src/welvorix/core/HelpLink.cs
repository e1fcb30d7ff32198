// A custom link provided by the administrator for display in the members help screen.

namespace welvorix.core;

public class HelpLink
{
    public int Id { get; set; }
    public int ConfigId { get; set; }

    public string Title { get; set; } = string.Empty;
    public string Link { get; set; } = string.Empty;

    /// <summary>
    /// Declared nullable but initialised with null!, so it starts as null.
    /// </summary>
    public Config? Parent { get; set; } = null!;
}
