// Stand-in for the Unity engine: the player loop. It keeps the scene's objects, calls the
// messages Unity calls by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationPause, OnApplicationQuit) in Unity's order, steps coroutines and Invoke, fills
// serialized fields as Unity's serializer does, clones hierarchies and destroys at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        private static List<Component> deferring;

        /// <summary>Builds a scene's content as Unity loads a scene: every object exists before the first Awake runs.</summary>
        internal static void LoadContent(Action content)
        {
            List<Component> outer = deferring;
            deferring = new List<Component>();
            try { content(); }
            finally
            {
                List<Component> created = deferring;
                deferring = outer;
                foreach (Component c in created)
                    if (!c.destroyed && c.owner != null && c.owner.activeInHierarchy) Wake(c);
            }
        }

        private class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        // ---- registry ----------------------------------------------------------------------
        internal static void Register(GameObject go)
        {
            go.sceneRef = SceneManagement.SceneManager.GetActiveScene();
            objects.Add(go);
        }
        internal static void MarkInScene(GameObject go)
        {
            foreach (Transform t in Descendants(go.transform, true))
            {
                if (!t.gameObject.isAsset) continue;
                t.gameObject.isAsset = false;
                Register(t.gameObject);
            }
        }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && g.transform.parentRef == null)
                .SelectMany(g => Descendants(g.transform, true)).Select(t => t.gameObject).ToList();
        }
        internal static int RootIndex(Transform t) { return objects.Where(g => g.transform.parentRef == null).ToList().IndexOf(t.gameObject); }
        internal static IEnumerable<Transform> Descendants(Transform t, bool self)
        {
            if (self) yield return t;
            foreach (Transform c in t.children.ToList())
                foreach (Transform d in Descendants(c, true)) yield return d;
        }
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- components --------------------------------------------------------------------
        internal static void AddTransform(GameObject go, bool rect)
        {
            Transform t = rect ? new RectTransform() : new Transform();
            t.owner = go;
            t.awoken = true;
            go.components.Add(t);
        }

        internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                {
                    Transform old = go.transform;
                    RectTransform rt = new RectTransform { owner = go, awoken = true };
                    rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
                    rt.parentRef = old.parentRef;
                    if (old.parentRef != null) old.parentRef.children[old.parentRef.children.IndexOf(old)] = rt;
                    foreach (Transform ch in old.children) { ch.parentRef = rt; rt.children.Add(ch); }
                    go.components[0] = rt;
                    old.destroyed = true;
                }
                return go.transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, lifecycle);

            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            Serializer.Fill(c);
            if (deferring != null) deferring.Add(c);
            else if (lifecycle && go.activeInHierarchy) Wake(c);
            return c;
        }

        private static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabledFlag && !c.destroyed && c.owner.activeInHierarchy)
            {
                Call(c, "OnEnable");
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !started.Contains(mb) && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            }
        }

        internal static void ActivationChanged(GameObject root, bool active)
        {
            List<GameObject> changed = Descendants(root.transform, true).Select(t => t.gameObject)
                .Where(g => g.activeInHierarchy == active && (g == root || g.activeSelfFlag)).ToList();
            foreach (GameObject go in changed)
            {
                foreach (Component c in go.components.ToList())
                {
                    if (active) { if (go.activeInHierarchy) Wake(c); }
                    else Sleep(c);
                }
            }
        }

        private static void Sleep(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || c.destroyed || !c.awoken) return;
            if (b.enabledFlag) Call(c, "OnDisable");
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) StopAllCoroutines(mb);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!b.awoken) return;
            if (enabled)
            {
                Call(b, "OnEnable");
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null && !started.Contains(mb) && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            }
            else Call(b, "OnDisable");
        }

        // ---- messages by name ----------------------------------------------------------------
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static bool Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(c, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine, null);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            return true;
        }

        internal static object CallByName(MonoBehaviour mb, string name, object value, out bool found)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), name, 1);
            found = m != null;
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToList())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = value == null ? (FindMethod(c.GetType(), name, 0) ?? FindMethod(c.GetType(), name, 1)) : (FindMethod(c.GetType(), name, 1) ?? FindMethod(c.GetType(), name, 0));
                if (m == null) continue;
                any = true;
                object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
                try
                {
                    IEnumerator routine = m.Invoke(c, args) as IEnumerator;
                    if (routine != null) StartCoroutine((MonoBehaviour)c, routine, null);
                }
                catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            }
            return any;
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- coroutines ----------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (mb.gameObject == null || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == mb && c.stack.Count > 0 && c.stack.Last() == routine).ToList()) co.finished = true;
        }
        internal static void StopCoroutine(MonoBehaviour mb, Coroutine routine)
        {
            if (routine != null && routine.owner == mb) routine.finished = true;
        }
        internal static void StopCoroutine(MonoBehaviour mb, string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == mb && c.methodName == methodName)) co.finished = true;
        }
        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == mb)) co.finished = true;
        }

        /// <summary>Runs the coroutine until it yields something to wait on, or ends.</summary>
        private static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.finished && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.finished = true; break; }
                if (co.finished) break;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.wait = y ?? Coroutine.NextFrame;
                co.waitStart = Time.time;
                co.waitStartRealtime = Time.realtimeSinceStartup;
                co.waitFrame = Time.frameCount;
                return;
            }
            co.finished = true;
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time - co.waitStart >= ((WaitForSeconds)w).seconds - 1e-6f;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is Coroutine) return ((Coroutine)w).finished;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return Time.frameCount > co.waitFrame;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.finished) continue;
                if (co.owner == null || co.owner.destroyed) { co.finished = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            coroutines.RemoveAll(c => c.finished);
        }

        // ---- Invoke ------------------------------------------------------------------------
        internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return invokes.Any(i => i.target == mb && (method == null || i.method == method));
        }
        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToList())
            {
                if (!invokes.Contains(e) || Time.time < e.time - 1e-6f) continue;
                if (e.target == null || e.target.destroyed) { invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat; else invokes.Remove(e);
                if (e.target.gameObject.activeInHierarchy || e.repeat <= 0f)
                {
                    bool found;
                    CallByName(e.target, e.method, null, out found);
                    if (!found) Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        // ---- destroy -----------------------------------------------------------------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            // Destroying a Transform destroys its whole GameObject here, where Unity refuses and
            // logs an error asking for the GameObject to be destroyed instead.
            if (comp is Transform) go = comp.owner;
            if (go != null)
            {
                List<GameObject> all = Descendants(go.transform, true).Select(t => t.gameObject).ToList();
                if (go.activeInHierarchy)
                    foreach (GameObject g in all) foreach (Component c in g.components.ToList()) Sleep(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToList())
                        if (c.awoken && !(c is Transform)) Call(c, "OnDestroy");
                if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
                go.transform.parentRef = null;
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) { c.destroyed = true; Forget(c); }
                    g.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            if (comp != null)
            {
                if (comp.owner != null && comp.owner.activeInHierarchy) Sleep(comp);
                if (comp.awoken) Call(comp, "OnDestroy");
                comp.destroyed = true;
                if (comp.owner != null) comp.owner.components.Remove(comp);
                Forget(comp);
                return;
            }
            obj.destroyed = true;
        }

        private static void Forget(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            pendingStart.Remove(mb);
            started.Remove(mb);
            invokes.RemoveAll(i => i.target == mb);
            foreach (Coroutine co in coroutines.Where(x => x.owner == mb)) co.finished = true;
        }

        private static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> e in destroyQueue.ToList())
            {
                if (Time.time + 1e-6f < e.Value) continue;
                destroyQueue.Remove(e);
                DestroyNow(e.Key);
            }
        }

        // ---- the frame ---------------------------------------------------------------------
        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour mb = pendingStart[0];
                pendingStart.RemoveAt(0);
                if (mb.destroyed || started.Contains(mb)) continue;
                if (!mb.isActiveAndEnabled) continue;
                started.Add(mb);
                Call(mb, "Start");
            }
        }

        private static void ForEachLive(string message)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.enabledFlag && started.Contains(mb) && go.activeInHierarchy)
                        Call(mb, message);
                }
            }
        }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            // FixedUpdate runs exactly once per frame here whatever the delta, and no physics step
            // follows it, unlike Unity, which runs it zero or more times per frame on its fixed
            // timestep.
            ForEachLive("FixedUpdate");
            ForEachLive("Update");
            RunInvokes();
            StepCoroutines(false);
            WebRequests.Poll();
            ForEachLive("LateUpdate");
            StepCoroutines(true);
            ProcessDestroyQueue();
            RunStarts();
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToList())
                    if (c is MonoBehaviour && !c.destroyed && c.awoken && go.activeInHierarchy) Call(c, message, args);
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parentRef == null).ToList()) DestroyNow(go);
            objects.Clear();
            pendingStart.Clear();
            started.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            exceptions.Clear();
        }

        // ---- Instantiate -------------------------------------------------------------------
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcRoot.transform, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component) Serializer.CopyFields((Component)pair.Key, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParentSilently(parent, worldStays);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (root.activeInHierarchy)
                foreach (Transform t in Descendants(root.transform, true).ToList())
                    if (t.gameObject.activeInHierarchy)
                        foreach (Component c in t.gameObject.components.ToList()) Wake(c);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false, src is RectTransform);
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            go.activeSelfFlag = src.gameObject.activeSelfFlag;
            Transform t = go.transform;
            Serializer.CopyTransform(src, t);
            map[src.gameObject] = go;
            map[src] = t;
            foreach (Component c in src.gameObject.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.children)
            {
                GameObject cg = CloneTree(child, map);
                cg.transform.parentRef = t;
                t.children.Add(cg.transform);
            }
            return go;
        }
    }

    internal static class TransformExtensions
    {
        internal static void SetParentSilently(this Transform t, Transform parent, bool worldStays)
        {
            Vector3 pos = t.position; Quaternion rot = t.rotation;
            t.parentRef = parent;
            parent.children.Add(t);
            if (worldStays) { t.position = pos; t.rotation = rot; }
        }
    }
}
