// Stand-in for the Audio Toolkit's AudioController (CS.AudioToolkit): there is no sound device here,
// so each cue it is asked to play is printed as one line.
using System;

namespace CS.AudioToolkit
{
    public enum AudioChannelType
    {
        Default,
    }

    public static class AudioController
    {
        public static void Play(string audioID) => Console.WriteLine($"[audio] {audioID}");
        public static void Play(string audioID, AudioChannelType channel) => Play(audioID);
        public static void PlayMusic(string audioID) => Console.WriteLine($"[music] {audioID}");
    }
}
