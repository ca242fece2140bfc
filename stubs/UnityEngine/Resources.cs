// Stand-in for the Unity engine (Resources, asset types and SceneManager): assets are looked up
// among those registered by the host; missing art and prefabs come back as blank placeholders
// named after their path. Scenes hold no content of their own: loading one destroys the objects
// not kept by DontDestroyOnLoad, runs the content the host registered for it and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.Fill(o);
            return o;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public TextureFormat format { get { return TextureFormat.RGBA32; } }
        /// <summary>
        /// Any non-empty data counts as loaded here: nothing is decoded and width and height stay
        /// as they were, while Unity decodes PNG or JPG data and resizes the texture to the image.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void Apply() { }
        /// <summary>
        /// Gives an empty array in this stub, where Unity returns the texture encoded as PNG bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; internal set; }
        /// <summary>
        /// Measured in texture pixels around the origin, whereas Unity divides by pixels per unit
        /// and places the box by the pivot; the overload taking pixelsPerUnit drops that value.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, unlike Unity, which returns null for a shader it can't
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only shader, color and main texture, not values set through SetFloat, SetColor,
        /// SetTexture or SetInt, unlike Unity, which copies every property.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) ? (Color)v : Color.white; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public void SetInt(string name, int value) { props[name] = value; }
        /// <summary>
        /// Always true in this stub; Unity checks the material's shader.
        /// </summary>
        public bool HasProperty(string name) { return true; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public bool LoadAudioData() { return true; }
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Host side: makes an asset loadable under a Resources path (what Unity's asset database holds).</summary>
        internal static void Register(string path, Object asset) { registered[path] = asset; }
        internal static void Clear() { registered.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            Object found;
            if (path != null && registered.TryGetValue(path, out found) && type.IsInstanceOfType(found)) return found;
            // A path that is not registered, or is registered with an asset of another type, gives
            // a placeholder here, unlike Unity, which returns null.
            return Placeholder(path, type);
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
            r.Finish();
            return r;
        }
        /// <summary>
        /// Always empty here, unlike Unity, which returns the matching assets under the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        /// <summary>A blank asset of the asked type named after the last part of its path.</summary>
        internal static Object Placeholder(string path, Type type)
        {
            string n = Path.GetFileNameWithoutExtension(path ?? "");
            Object o;
            if (type == typeof(Object) || type == typeof(GameObject)) o = new GameObject(n, true, false);
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4) { name = n }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4);
            else if (type == typeof(Material)) o = new Material((Shader)null);
            else if (type == typeof(TextAsset)) o = new TextAsset("");
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
            else return null;
            o.name = n;
            return o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        public string name { get { return sceneName; } }
        public string path { get { return "Assets/Scenes/" + sceneName + ".unity"; } }
        public int buildIndex { get { return handle - 1; } }
        public bool isLoaded { get { return handle != 0; } }
        public bool IsValid() { return handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject g in Runtime.objects)
                if (!g.destroyed && g.transform.parent == null && g.sceneRef.handle == handle && !g.dontDestroyOnLoad) roots.Add(g);
            return roots.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        private static int nextHandle = 1;
        private static Scene active = new Scene { handle = nextHandle++, sceneName = "Main" };
        internal static readonly Dictionary<string, Action> sceneContents = new Dictionary<string, Action>();

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// Fixed at 1 even after additive loads, unlike Unity, which counts the loaded scenes.
        /// </summary>
        public static int sceneCount { get { return 1; } }
        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneByName(string name) { return active.name == name ? active : new Scene(); }
        /// <summary>
        /// Raises no activeSceneChanged and returns true for any scene, where Unity raises the
        /// event and returns false for a scene that isn't loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene) { active = scene; return true; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene("Scene" + sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            int frame = Time.frameCount;
            bool loaded = false;
            op.doneWhen = () =>
            {
                if (!loaded && op.allowSceneActivation && Time.frameCount > frame) { loaded = true; Load(sceneName, mode); }
                return loaded;
            };
            AsyncPending.Add(op);
            return op;
        }
        /// <summary>
        /// Unloads nothing and finishes at once in this stub.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        internal static readonly List<AsyncOperation> AsyncPending = new List<AsyncOperation>();
        internal static void Poll()
        {
            foreach (AsyncOperation op in AsyncPending.ToArray()) if (op.isDone) AsyncPending.Remove(op);
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            Scene old = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in Runtime.objects.ToArray())
                    if (!g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad) Runtime.DestroyNow(g);
                sceneUnloaded?.Invoke(old);
            }
            Scene scene = new Scene { handle = nextHandle++, sceneName = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
                Time.levelLoadTime = Time.time;
            }
            Scene keep = active;
            active = scene;
            Action content;
            if (sceneContents.TryGetValue(sceneName, out content)) Runtime.LoadContent(content);
            active = keep;
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
