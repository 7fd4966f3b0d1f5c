// Stand-in for Managed DirectSound (namespace Microsoft.DirectX.DirectSound): a plain audio device
// for a machine with no DirectSound. A buffer reads its wave file and counts as playing once
// played; no sound is sent anywhere.
using System;
using System.IO;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal = 1, Priority = 2, WritePrimary = 4 }
    [Flags] public enum BufferPlayFlags { Default = 0, Looping = 1 }

    public class Device : IDisposable
    {
        public void SetCooperativeLevel(IntPtr owner, CooperativeLevel level) { }

        public void Dispose() { }
    }

    public class SecondaryBuffer : IDisposable
    {
        private readonly byte[] data;

        public SecondaryBuffer(string fileName, Device parent) { data = File.ReadAllBytes(fileName); }

        public bool Playing { get; private set; }

        public void Play(int priority, BufferPlayFlags flags) { Playing = true; }

        public void Dispose() { }
    }
}
