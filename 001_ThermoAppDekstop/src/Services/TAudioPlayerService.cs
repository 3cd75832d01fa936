/*
 * Wraps one SoundPlayer for an alarm sound. Load points it at Resources\Audio\alarm.wav under the
 * base directory and loads the file. Play starts looping playback and Stop halts it, and each one
 * updates IsPlaying to match.
 */
using System;
using System.Media;
using System.Windows;

namespace ThermoAppDekstop.Services
{
    public class TAudioPlayerService
    {
        System.Media.SoundPlayer Player = new System.Media.SoundPlayer();

        public void Play()
        {
            Player.PlayLooping();
            IsPlaying = true;
        }
        public void Stop()
        {
            Player.Stop();
            IsPlaying = false;
        }

        public bool IsPlaying { get; set; }
        public bool Loop { get; set; }

        public void Load()
        {
            Player.SoundLocation = System.AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\Audio\\alarm.wav";
            Player.Load();
        }
    }
}
