// Stand-in for the Unity engine's ParticleSystem: it keeps whether it plays and how often it was started; nothing is emitted or drawn.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool playing;

        /// <summary>Stand-in only: how many times Play was called on this system.</summary>
        [NonSerialized] public int plays;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; plays++; }
        public void Stop() { playing = false; }
    }
}
