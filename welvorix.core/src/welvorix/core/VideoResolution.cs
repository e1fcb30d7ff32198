namespace welvorix.core;

/// <summary>
/// A common video resolution option.
/// Width and Height are the SIP-friendly encoder values.
/// DisplayName is the user-facing label shown in the resolution ComboBox.
/// Tag is the key stored in SdkSettings — unchanged SIP resolution string.
/// </summary>
public class VideoResolution
{
    public int Width { get; }  // SIP codec width (sent to encoder)
    public int Height { get; } // SIP codec height (sent to encoder)

    public string Tag { get; }   // SIP resolution string, e.g. "640x480" (persisted)
    public string DisplayName { get; } // user-facing label shown in ComboBox

    public VideoResolution(int width, int height)
    {
        Width = width; Height = height;
        // For example, 1280 and 720 give the tag "1280x720".
        Tag = $"{width}x{height}";
        DisplayName = FriendlyName(width, height);
    }

    /// <summary>
    /// For example, 1280 by 720 gives "1280x720 (720p HD)". A size not listed, such as 800 by 600,
    /// gets no suffix and shows as "800x600".
    /// </summary>
    private static string FriendlyName(int w, int h) => $"{w}x{h}" + (w, h) switch
    {
        (160, 120) => " (QQVGA)",
        (320, 240) => " (QVGA)",
        (352, 288) => " (CIF)",
        (640, 480) => " (VGA)",
        (848, 480) or (854, 480) => " (480p)",   // 480p 16:9 treated as 480p label
        (1280, 720) => " (720p HD)",
        (1920, 1080) => " (1080p HD)",
        (3840, 2160) => " (4K)",
        _ => string.Empty,
    };

    /// <summary>
    /// The ComboBox shows ToString, so changing this changes the visible label.
    /// </summary>
    public override string ToString() => DisplayName; // shown directly in ComboBox
}
