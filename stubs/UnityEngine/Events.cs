// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent
// invoking its persistent listeners (the Inspector's entries: a target object and the name of its
// method, kept with the event and copied on Instantiate) and then those added to it at run time;
// and for the editor's UnityEditor.Events.UnityEventTools, which adds the persistent ones.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>One Inspector entry: the target's method by name, with no argument or a preset int.</summary>
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasIntArgument;
        public int intArgument;

        /// <summary>A destroyed target is skipped, as Unity does.</summary>
        internal void Invoke()
        {
            if (target == null) return;
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, hasIntArgument ? new[] { typeof(int) } : Type.EmptyTypes, null);
            method.Invoke(target, hasIntArgument ? new object[] { intArgument } : null);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public abstract void RemoveAllListeners();
        protected void InvokePersistent() { foreach (PersistentCall c in persistentCalls.ToArray()) c.Invoke(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();
        private List<UnityAction> List { get { return listeners ?? (listeners = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { List.Add(call); }
        public void RemoveListener(UnityAction call) { List.Remove(call); }
        public override void RemoveAllListeners() { List.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in List.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        private List<UnityAction<T0>> List { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { List.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { List.Remove(call); }
        public override void RemoveAllListeners() { List.Clear(); }
        public void Invoke(T0 arg0) { InvokePersistent(); foreach (UnityAction<T0> a in List.ToArray()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0, T1>> listeners = new List<UnityAction<T0, T1>>();
        private List<UnityAction<T0, T1>> List { get { return listeners ?? (listeners = new List<UnityAction<T0, T1>>()); } }
        public void AddListener(UnityAction<T0, T1> call) { List.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { List.Remove(call); }
        public override void RemoveAllListeners() { List.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(); foreach (UnityAction<T0, T1> a in List.ToArray()) a(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>The editor's calls that add an event's persistent listeners, as the Inspector does.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { Add(unityEvent, call, false, 0); }

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) { Add(unityEvent, call, true, argument); }

        /// <summary>The target must be a UnityEngine.Object: the entry keeps it and the method's name.</summary>
        private static void Add(UnityEventBase unityEvent, Delegate call, bool hasInt, int argument)
        {
            UnityEngine.Object target = call.Target as UnityEngine.Object;
            if (target == null) throw new ArgumentException("AddPersistentListener: the target of " + call.Method.Name + " must be a UnityEngine.Object");
            unityEvent.persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, hasIntArgument = hasInt, intArgument = argument });
        }
    }
}
