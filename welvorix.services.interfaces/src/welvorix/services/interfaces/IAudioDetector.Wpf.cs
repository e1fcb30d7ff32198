/*
 * Contract for getting and setting volume, a status flag, PCM-to-WAV conversion with a ref output
 * path, and WAV duration.
 */
using System;

namespace WelvoRix.Services.Interfaces
{
    public interface IAudioDetector
    {
        int GetVolume();

        void SetVolume(int volumeLevel);

        void ConvertPCMToWav(string inputfile, ref string outputfile);

        TimeSpan GetWavDuration(string inputfile);

        bool GetStatus();
    }
}
