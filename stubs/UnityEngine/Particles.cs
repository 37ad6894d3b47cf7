// Stand-in for the Unity engine's ParticleSystem: it keeps how often it was started; nothing is emitted or drawn.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>Stand-in only: how many times Play was called on this system.</summary>
        [NonSerialized] public int plays;

        public void Play() { plays++; }
    }
}
