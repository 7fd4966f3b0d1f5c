using System;
using Microsoft.DirectX.DirectSound;

namespace Demo
{
    /// <summary>
    /// Plays the game's sounds through a DirectSound device owned by the game window.
    /// </summary>
    public class SoundEngine
    {
        const string ExplosionFile = "explosion.wav";

        Device soundDevice = null;
        SecondaryBuffer explosionSound = null;

        public SoundEngine(IntPtr owner)
        {
            soundDevice = new Device();
            soundDevice.SetCooperativeLevel(owner, CooperativeLevel.Priority);
            explosionSound = new SecondaryBuffer(System.IO.Path.Combine(GameEngine.MediaPath, ExplosionFile), soundDevice);
        }

        public void Explosion()
        {
            explosionSound.Play(0, BufferPlayFlags.Default);
        }
    }
}
