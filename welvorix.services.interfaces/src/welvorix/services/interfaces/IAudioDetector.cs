/*
 * Reads and sets the volume, converts PCM files to WAV with the output path passed by ref, and
 * measures WAV duration.
 */
using System;
namespace welvorix.services.interfaces
{
public interface IAudioDetector
{
    int	GetVolume();
    void SetVolume(int volumeLevel);
    void ConvertPCMToWav(String inputfile, ref String outputfile);
    TimeSpan GetWavDuration(String inputfile);
    bool GetStatus();
}
}
