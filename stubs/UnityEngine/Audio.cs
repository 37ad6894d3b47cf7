// Stand-in for the Unity engine's audio: AudioClip, AudioSource and AudioListener keep their state and record what was played; no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        /// <summary>Stand-in only: a clip of that name (there is no sound data; length is not kept).</summary>
        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: the names of the clips played (Play, PlayDelayed, PlayOneShot, PlayClipAtPoint), oldest first. Cleared by Host.Reset.</summary>
        public static readonly List<string> played = new List<string>();

        static AudioSource()
        {
            Host.resetting += () => played.Clear();
        }

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (m_Clip == null) return;
            played.Add(m_Clip.name);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { played.Add(clip.name); }

        public void Stop() { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { played.Add(clip.name); }
    }

    public sealed class AudioListener : Behaviour
    {
        static float volumeValue = 1f;

        static AudioListener()
        {
            Host.resetting += () => { volumeValue = 1f; pause = false; };
        }

        /// <summary>The master volume, 0 to 1.</summary>
        public static float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public static bool pause { get; set; }
    }
}
