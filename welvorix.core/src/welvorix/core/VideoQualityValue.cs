/*
 * Video quality setting strings; HVGA is the only one whose value, "480P", differs from its
 * constant name.
 */
namespace WelvoRix.Core;

public class VideoQualityValue
{
    public const string Low = "Low";
    public const string Medium = "Medium";
    public const string VGA = "VGA";
    public const string HVGA = "480P";
    public const string HD720 = "HD720";
    public const string HD1080 = "HD1080";
}
