// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent
// invoking the listeners added to it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract int GetPersistentEventCount();
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();
        private List<UnityAction> List { get { return listeners ?? (listeners = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { List.Add(call); }
        public void RemoveListener(UnityAction call) { List.Remove(call); }
        public override void RemoveAllListeners() { List.Clear(); }
        public override int GetPersistentEventCount() { return 0; }
        public void Invoke() { foreach (UnityAction a in List.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        private List<UnityAction<T0>> List { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { List.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { List.Remove(call); }
        public override void RemoveAllListeners() { List.Clear(); }
        public override int GetPersistentEventCount() { return 0; }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in List.ToArray()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        private List<UnityAction<T0, T1>> List { get { return listeners ?? (listeners = new List<UnityAction<T0, T1>>()); } }
        public void AddListener(UnityAction<T0, T1> call) { List.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { List.Remove(call); }
        public override void RemoveAllListeners() { List.Clear(); }
        public override int GetPersistentEventCount() { return 0; }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in List.ToArray()) a(arg0, arg1); }
    }
}
