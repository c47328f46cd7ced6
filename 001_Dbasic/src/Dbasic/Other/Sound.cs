/*
 * Plays a wave file through the Windows PlaySound function in winmm, which starts playback in the
 * background and returns at once. StopPlay ends whatever sound PlaySound is currently playing.
 */
using System;
using System.Runtime.InteropServices;

namespace Dbasic.Other
{
    public class Sound
    {
        [DllImport("WinMM.dll", EntryPoint = "PlaySound")]
        public static extern bool PlaySound(string fname, int Mod, int flag);

        public int SND_ASYNC = 0x0001;				// play asynchronously
        public int SND_FILENAME = 0x00020000;		// name is file name
        public int SND_PURGE = 0x40;				// stop current play

        string fname;

        public Sound(String fname)
        {
            this.fname = fname;
        }

        public void Play()
        {
            // SND_FILENAME | SND_ASYNC gives 0x00020001, so fname is treated as a file path and
            // the call does not wait for playback to end.
            PlaySound(fname, 0, SND_FILENAME | SND_ASYNC);
        }

        public void StopPlay()
        {
            // A null sound name with SND_PURGE stops the current sound instead of starting one.
            PlaySound(null, 0, SND_PURGE);
        }
    }
}
