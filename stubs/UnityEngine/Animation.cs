// Stand-in for the Unity engine (Animation, AnimationState, AnimationClip, Animator,
// AnimatorStateInfo): nothing is drawn or moved. The legacy Animation keeps its clips and states;
// a played state runs its time on with Time.time and its speed, and stops by itself at the clip's
// end (at 0 when played backwards), so scripts waiting on isPlaying go on. A clip that was never
// given is a placeholder of length 1 named after what was asked for. The Animator keeps its
// parameters; setting one starts a new state whose normalizedTime reaches 1 after 1 s at speed 1.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds; a placeholder clip lasts 1 s.</summary>
        public float length { get; internal set; } = 1f;
    }

    public sealed class AnimationState
    {
        private float timeValue;
        private float speedValue = 1f;
        private float stamp;
        internal bool playing;

        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

        internal AnimationClip clip;
        public string name { get; private set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float time { get { Sync(); return timeValue; } set { Sync(); timeValue = value; } }
        public float speed { get { Sync(); return speedValue; } set { Sync(); speedValue = value; } }

        /// <summary>The time at which a playing state reaches its end at its speed, or null if it never does.</summary>
        internal float? EndTime()
        {
            if (!playing || speedValue == 0f) return null;
            float remaining = speedValue > 0f ? length - timeValue : -timeValue;
            return stamp + Mathf.Max(0f, remaining / speedValue);
        }

        /// <summary>Runs the time on up to Time.time; past the end the state stops and rewinds.</summary>
        internal void Sync()
        {
            float now = Time.time;
            if (playing && speedValue != 0f && now > stamp)
            {
                timeValue += (now - stamp) * speedValue;
                if ((speedValue > 0f && timeValue >= length) || (speedValue < 0f && timeValue <= 0f)) Rewind();
            }
            stamp = now;
        }

        internal void Start(float at) { Sync(); playing = true; stamp = at; }
        internal void Rewind() { playing = false; timeValue = 0f; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // The clips and the names they were added under are copied on Instantiate; the states
        // (what is playing and where) start afresh in a copy.
        private List<AnimationClip> clips = new List<AnimationClip>();
        private List<string> clipNames = new List<string>();
        private AnimationClip defaultClip;
        private bool clipGiven;           // the default clip was set, not made up as a placeholder
        [NonSerialized] private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] private List<string> queue = new List<string>();

        public bool playAutomatically { get; set; } = true;

        /// <summary>The default clip; a placeholder named after the object when none was given.</summary>
        public AnimationClip clip
        {
            get
            {
                if (defaultClip == null)
                {
                    defaultClip = new AnimationClip { name = gameObject == null ? "Animation" : gameObject.name };
                    AddClip(defaultClip, defaultClip.name);
                }
                return defaultClip;
            }
            set { defaultClip = value; clipGiven = value != null; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i >= 0) { clips[i] = clip; clipNames[i] = newName; }
            else { clips.Add(clip); clipNames.Add(newName); }
            states.Remove(newName);
        }

        /// <summary>The state of the named clip; a name never added gets a placeholder clip.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (states.TryGetValue(name, out state)) return state;
                int i = clipNames.IndexOf(name);
                if (i < 0)
                {
                    AddClip(new AnimationClip { name = name }, name);
                    i = clipNames.IndexOf(name);
                }
                state = new AnimationState(name, clips[i]);
                states[name] = state;
                return state;
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                foreach (AnimationState s in states.Values) if (s.playing) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            Advance();
            AnimationState s;
            return states.TryGetValue(name, out s) && s.playing;
        }

        public bool Play() { return Play(clip.name); }

        /// <summary>Stops the other states and plays this one; one already playing goes on where it is.</summary>
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            Advance();
            queue.Clear();
            foreach (AnimationState s in states.Values)
                if (s != target && s.playing) { s.Sync(); s.Rewind(); }
            if (!target.playing) target.Start(Time.time);
            return true;
        }

        /// <summary>Plays the named clip once the ones playing now have ended.</summary>
        public void PlayQueued(string animation)
        {
            this[animation].Sync();
            queue.Add(animation);
            Advance();
        }

        public void Stop()
        {
            queue.Clear();
            foreach (AnimationState s in states.Values) { s.Sync(); s.Rewind(); }
        }

        public IEnumerator GetEnumerator()
        {
            if (defaultClip == null) defaultClip = clip;
            List<AnimationState> list = new List<AnimationState>();
            foreach (string n in clipNames.ToArray()) list.Add(this[n]);
            return list.GetEnumerator();
        }

        /// <summary>Brings every state up to Time.time, starting queued clips as the ones before them end.</summary>
        private void Advance()
        {
            while (true)
            {
                float? lastEnd = null;
                bool anyPlaying = false;
                foreach (AnimationState s in states.Values)
                {
                    float? end = s.EndTime();
                    s.Sync();
                    if (s.playing) anyPlaying = true;
                    else if (end.HasValue && end.Value <= Time.time && (!lastEnd.HasValue || end.Value > lastEnd.Value)) lastEnd = end;
                }
                if (anyPlaying || queue.Count == 0) return;
                string next = queue[0];
                queue.RemoveAt(0);
                AnimationState q = this[next];
                q.Rewind();
                q.Start(lastEnd ?? Time.time);
            }
        }

        // Unity plays the default clip when the component comes on; here only a clip given
        // explicitly (not the placeholder) is played.
        private void OnEnable()
        {
            if (playAutomatically && clipGiven && defaultClip != null) Play(defaultClip.name);
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>Whole and fractional loops of the current state: 1 when it has played through once.</summary>
        public float normalizedTime { get; internal set; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] private float stateTime;
        [NonSerialized] private float stamp = Time.time;
        private float speedValue = 1f;

        public float speed { get { return speedValue; } set { Sync(); speedValue = value; } }

        /// <summary>Setting a parameter to a new value moves to a new state, which starts at time 0.</summary>
        public void SetInteger(string name, int value)
        {
            object old;
            if (parameters.TryGetValue(name, out old) && old is int && (int)old == value) return;
            parameters[name] = value;
            Sync();
            stateTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            return new AnimatorStateInfo { normalizedTime = stateTime };
        }

        private void Sync()
        {
            float now = Time.time;
            if (now > stamp) stateTime += (now - stamp) * speedValue;
            stamp = now;
        }
    }
}
