// Stand-in for the Unity engine (AudioSource, UnityEngine.Audio.AudioMixer): no sound is made.
// A source keeps its clip and settings; after Play it is playing until Stop, until its object or
// itself is turned off, or, when not looping, until clip.length seconds of real time have passed.
// The mixer keeps the values set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float volumeValue = 1f;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startedAt;   // Time.unscaledTime at which playback time 0 was (or would have been)

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (!isActiveAndEnabled || clip == null) { playing = false; return false; }
                if (!loop && Time.unscaledTime - startedAt >= clip.length) playing = false;
                return playing;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!isPlaying || clip == null || clip.length <= 0f) return 0f;
                float t = Time.unscaledTime - startedAt;
                return loop ? t % clip.length : Mathf.Min(t, clip.length);
            }
            set { startedAt = Time.unscaledTime - Mathf.Max(0f, value); }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }

        /// <summary>False, with 0, for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
