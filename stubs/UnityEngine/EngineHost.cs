// Stand-in for the Unity engine: what the Unity player does around the scripts. The host
// program and the tests call it to build a scene's objects, register assets and scene content,
// and run frames; quitting sends OnApplicationQuit and saves PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Exceptions the scripts threw inside messages and coroutines (Unity logs and goes on).</summary>
        public static IReadOnlyList<Exception> Exceptions { get { return Runtime.exceptions; } }

        /// <summary>Stand-ins outside the engine (Photon, the store ...) forget their static state here.</summary>
        internal static event Action Resetting;

        /// <summary>Destroys every object and forgets frames, time, assets and PlayerPrefs held in memory: a fresh start of the player.</summary>
        public static void Reset(string persistentDataPath = null)
        {
            Runtime.Reset();
            Resources.Clear();
            SceneManager.sceneContents.Clear();
            SceneManager.AsyncPending.Clear();
            WebRequests.Reset();
            AssetBundle.Forget();
            Input.Reset();
            Handheld.Reset();
            if (Resetting != null) Resetting();
            PlayerPrefs.Unload();
            Time.Reset();
            Application.ResetQuit();
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
        }

        /// <summary>Makes an asset loadable by Resources.Load under the given path.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null) MakeAsset(go);   // children added under a CreatePrefab root become part of the asset too
            Resources.Register(path, asset);
        }

        /// <summary>Creates a prefab: an object kept out of the scene until instantiated.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name, true, false);
            foreach (Type t in components) Runtime.AddComponent(go, t, false);
            return go;
        }

        private static void MakeAsset(GameObject go)
        {
            foreach (Transform t in Runtime.Descendants(go.transform, true))
            {
                t.gameObject.isAsset = true;
                Runtime.objects.Remove(t.gameObject);
            }
        }

        /// <summary>Sets a serialized field by name, as a scene or prefab file sets it for Unity's serializer.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(fieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new ArgumentException("No field " + fieldName + " on " + target.GetType().Name);
        }

        /// <summary>What a scene holds: run when the scene is loaded.</summary>
        public static void RegisterScene(string sceneName, Action content) { SceneManager.sceneContents[sceneName] = content; }

        /// <summary>Creates a UI object (with a RectTransform), as Unity's editor does for a canvas child.</summary>
        public static GameObject CreateUIObject(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name, false, true);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Puts fingers on the screen at these positions, as Input.touches reads them; none lifts them all.</summary>
        public static void SetTouches(params Vector2[] positions) { Input.SetTouches(positions); }
        /// <summary>Presses or releases a key, as Input.GetKey/GetKeyDown/GetKeyUp read it from the next frame on (KeyCode.Mouse0: the mouse button, which a finger on the screen also holds).</summary>
        public static void SetKey(KeyCode key, bool pressed) { Input.SetKey(key, pressed); }
        /// <summary>Moves the mouse (the first finger) to a screen position, as Input.mousePosition reports it.</summary>
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

        public static void Frame() { Runtime.Frame(FrameTime); }
        public static void Frame(float deltaTime) { Runtime.Frame(deltaTime); }
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void RunSeconds(float seconds) { float end = Time.unscaledTime + seconds; while (Time.unscaledTime < end) Frame(); }

        /// <summary>Runs frames until the condition holds; false if it did not within the frame or wall-clock limit.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000, double maxWallSeconds = 20)
        {
            Stopwatch sw = Stopwatch.StartNew();
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (sw.Elapsed.TotalSeconds > maxWallSeconds) return false;
                Frame();
                if (WebRequests.Busy) System.Threading.Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Sends OnApplicationPause to every live script, as a device does when the app goes to the background and back.</summary>
        public static void Pause(bool paused)
        {
            Application.isFocused = !paused;
            Runtime.Broadcast("OnApplicationFocus", !paused);
            Runtime.Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and destroys every object.</summary>
        public static void Quit()
        {
            Runtime.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Runtime.Reset();
        }
    }
}
