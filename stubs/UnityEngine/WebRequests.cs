// Stand-in for the Unity engine: the queue of web requests under way, polled once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class WebRequests
    {
        internal interface IPending { bool Poll(); }
        private static readonly List<IPending> pending = new List<IPending>();
        internal static bool Busy { get { return pending.Count > 0; } }
        internal static void Add(IPending p) { pending.Add(p); }
        internal static void Poll()
        {
            SceneManagement.SceneManager.Poll();
            foreach (IPending p in pending.ToArray()) if (p.Poll()) pending.Remove(p);
        }
        internal static void Reset() { pending.Clear(); }
    }
}
