namespace welvorix.avalonia;

/// <summary>
/// The recents detail views name RecordingMaxValueConverter by this key: a recording's length in
/// whole seconds, the playback slider's maximum.
/// </summary>
public class GetAudioFileDurationConverter : RecordingMaxValueConverter
{
}
