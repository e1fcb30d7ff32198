/*
 * Three push-mode setting strings, each equal to its constant name.
 */
namespace WelvoRix.Core;

public class PushModeOptions
{
    public const string Off = "Off";
    public const string Push = "Push";
    public const string RunInBackground = "RunInBackground";
}
