// Added for the WPF program's core (WelvoRix.Core): the audio mode IAudioService.SetAudioModeInCall
// takes; no caller in the WPF program names a mode.
namespace WelvoRix.Core;

public enum IncallMode
{
}
