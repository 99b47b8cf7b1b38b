// Stand-in for Microsoft XNA Framework 3.1 (no registry serves it): sound effects keep their state; no sound is made.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState
    {
        Playing = 0,
        Paused = 1,
        Stopped = 2,
    }

    public sealed class SoundEffect : IDisposable
    {
        internal SoundEffect()
        {
        }

        public SoundEffectInstance Play()
        {
            return Play(1f, 0f, 0f, false);
        }

        public SoundEffectInstance Play(float volume, float pitch, float pan, bool loop)
        {
            return new SoundEffectInstance(volume, pitch, pan, loop);
        }

        public void Dispose()
        {
        }
    }

    // With no length known, an instance plays until it is stopped.
    public sealed class SoundEffectInstance : IDisposable
    {
        internal SoundEffectInstance(float volume, float pitch, float pan, bool loop)
        {
            Volume = volume;
            Pitch = pitch;
            Pan = pan;
            IsLooped = loop;
            State = SoundState.Playing;
        }

        public float Volume { get; set; }
        public float Pitch { get; set; }
        public float Pan { get; set; }
        public bool IsLooped { get; private set; }
        public SoundState State { get; private set; }

        public void Stop()
        {
            State = SoundState.Stopped;
        }

        public void Pause()
        {
            if (State == SoundState.Playing)
            {
                State = SoundState.Paused;
            }
        }

        public void Resume()
        {
            if (State == SoundState.Paused)
            {
                State = SoundState.Playing;
            }
        }

        /// <summary>
        /// Disposing only marks the instance stopped. In XNA, later use of a disposed instance
        /// throws ObjectDisposedException, which never happens here.
        /// </summary>
        public void Dispose()
        {
            State = SoundState.Stopped;
        }
    }
}
