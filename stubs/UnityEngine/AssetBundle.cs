// Stand-in for the Unity engine (AssetBundle, AssetBundleManifest, AssetBundleRequest,
// AssetBundleCreateRequest, Hash128, Caching). There is no Unity asset format here: a bundle file is
// a small JSON document
//   {"name": "ui/shop", "scenes": ["Assets/Scenes/Stage1.unity"], "assets": ["Assets/Resources/ui/shop/coin.png"],
//    "manifest": {"ui/shop": {"hash": "0123...", "dependencies": ["shaders"]}}}
// ("scenes", "assets" and "manifest" optional). LoadAsset returns a blank placeholder of the asked type
// named after the asset; the asset's own type is read from its extension (.png a Texture2D that also
// loads as a Sprite, .wav an AudioClip, .txt a TextAsset, .mat a Material, none or .prefab a GameObject).
// A bundle with "manifest" holds the asset "AssetBundleManifest". As in Unity, two bundles of one name
// cannot be loaded at once. Caching keeps downloaded bundles under Application.temporaryCachePath,
// keyed by url and hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        private const string ManifestAssetName = "AssetBundleManifest";

        private string[] scenes = new string[0];
        private string[] assets = new string[0];
        private Dictionary<string, KeyValuePair<Hash128, string[]>> manifestData;
        private readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();

        private AssetBundle() { }

        public bool isStreamedSceneAssetBundle { get { return scenes.Length > 0; } }
        public string[] GetAllScenePaths() { return (string[])scenes.Clone(); }

        /// <summary>The names of the assets, lower case, as Unity lists them.</summary>
        public string[] GetAllAssetNames()
        {
            List<string> names = assets.Select(a => a.ToLowerInvariant()).ToList();
            if (manifestData != null) names.Add(ManifestAssetName.ToLowerInvariant());
            return names.ToArray();
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            CheckLoaded();
            if (name == null) throw new ArgumentNullException("name", "The input asset name cannot be null.");
            if (type == null) throw new ArgumentNullException("type", "The input type cannot be null.");
            if (isStreamedSceneAssetBundle)
            {
                Debug.LogError("This method cannot be used on a streamed scene AssetBundle.");
                return null;
            }
            if (manifestData != null && string.Equals(name, ManifestAssetName, StringComparison.OrdinalIgnoreCase)
                && type.IsAssignableFrom(typeof(AssetBundleManifest)))
                return Manifest();
            foreach (string path in assets)
            {
                if (!NameMatches(path, name)) continue;
                Type made = Loadable(NaturalType(path), type);
                if (made != null) return Load(path, made);
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            CheckLoaded();
            if (name == null) throw new ArgumentNullException("name", "The input asset name cannot be null.");
            AssetBundleRequest request = new AssetBundleRequest();
            int frame = Time.frameCount;
            request.doneWhen = () =>
            {
                // The request is done on the first frame after the one it was made on, and the
                // asset is loaded only at that point. Unity's asynchronous loads run in the
                // background and may take several frames.
                if (Time.frameCount <= frame) return false;
                request.asset = destroyed ? null : LoadAsset(name, type);
                return true;
            };
            WebRequests.Add(new Waiting(request));
            return request;
        }

        public Object[] LoadAllAssets()
        {
            CheckLoaded();
            if (isStreamedSceneAssetBundle)
            {
                Debug.LogError("This method cannot be used on a streamed scene AssetBundle.");
                return new Object[0];
            }
            List<Object> all = assets.Select(a => Load(a, NaturalType(a))).Where(o => o != null).ToList();
            if (manifestData != null) all.Add(Manifest());
            return all.ToArray();
        }

        /// <summary>Frees the bundle; with true also destroys the assets loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            CheckLoaded();
            loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (Object o in loadedAssets.Values) DestroyImmediate(o, true);
            loadedAssets.Clear();
            destroyed = true;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            byte[] data;
            try { data = File.ReadAllBytes(path); }
            catch (Exception)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string failure;
            AssetBundle bundle = Create(data, Path.GetFileNameWithoutExtension(path), path, out failure);
            if (bundle == null) Debug.LogError(failure);
            return bundle;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) throw new ArgumentNullException("binary");
            string failure;
            AssetBundle bundle = Create(binary, "", "Memory", out failure);
            if (bundle == null) Debug.LogError(failure);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadLater(() => LoadFromFile(path)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            if (binary == null) throw new ArgumentNullException("binary");
            return LoadLater(() => LoadFromMemory(binary));
        }

        private static AssetBundleCreateRequest LoadLater(Func<AssetBundle> load)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            int frame = Time.frameCount;
            request.doneWhen = () =>
            {
                // The bundle is likewise read on the first frame after the request, not over the
                // several frames a load can take in Unity.
                if (Time.frameCount <= frame) return false;
                request.assetBundle = load();
                return true;
            };
            WebRequests.Add(new Waiting(request));
            return request;
        }

        /// <summary>Reads a bundle file; null with the reason when it is not one or a bundle of its name is loaded.</summary>
        internal static AssetBundle Create(byte[] data, string fallbackName, string source, out string failure)
        {
            failure = null;
            AssetBundle bundle = new AssetBundle();
            bundle.name = fallbackName ?? "";
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(data))
                {
                    JsonElement root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object) throw new FormatException("not an object");
                    JsonElement e;
                    if (root.TryGetProperty("name", out e)) bundle.name = e.GetString();
                    if (root.TryGetProperty("scenes", out e)) bundle.scenes = Strings(e);
                    if (root.TryGetProperty("assets", out e)) bundle.assets = Strings(e);
                    if (root.TryGetProperty("manifest", out e))
                    {
                        bundle.manifestData = new Dictionary<string, KeyValuePair<Hash128, string[]>>();
                        foreach (JsonProperty p in e.EnumerateObject())
                        {
                            JsonElement v;
                            Hash128 hash = p.Value.TryGetProperty("hash", out v) ? Hash128.Parse(v.GetString()) : new Hash128();
                            string[] deps = p.Value.TryGetProperty("dependencies", out v) ? Strings(v) : new string[0];
                            bundle.manifestData[p.Name] = new KeyValuePair<Hash128, string[]>(hash, deps);
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is ArgumentException)
            {
                failure = "Failed to decompress data for the AssetBundle '" + source + "'.";
                return null;
            }
            loaded.RemoveAll(b => b.destroyed);
            if (loaded.Any(b => b.name == bundle.name))
            {
                failure = "The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.";
                return null;
            }
            loaded.Add(bundle);
            return bundle;
        }

        /// <summary>Engine side: a fresh start of the player forgets the bundles loaded.</summary>
        internal static void Forget() { loaded.Clear(); }

        private static string[] Strings(JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Array) throw new FormatException("not an array");
            return e.EnumerateArray().Select(x => x.GetString()).ToArray();
        }

        private void CheckLoaded()
        {
            if (destroyed) throw new NullReferenceException("The AssetBundle has been unloaded.");
        }

        private AssetBundleManifest Manifest()
        {
            Object found;
            if (loadedAssets.TryGetValue(ManifestAssetName, out found)) return (AssetBundleManifest)found;
            AssetBundleManifest m = new AssetBundleManifest(manifestData) { name = ManifestAssetName };
            loadedAssets[ManifestAssetName] = m;
            return m;
        }

        private Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object found;
            if (loadedAssets.TryGetValue(key, out found) && found != null) return found;
            found = Resources.Placeholder(path, type);
            if (found != null) loadedAssets[key] = found;
            return found;
        }

        /// <summary>Unity finds an asset by its full path, its file name or its file name without extension, in any case.</summary>
        private static bool NameMatches(string path, string name)
        {
            return string.Equals(path, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(path), name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(path), name, StringComparison.OrdinalIgnoreCase);
        }

        private static Type NaturalType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".bmp": case ".gif": return typeof(Texture2D);
                case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff": return typeof(AudioClip);
                case ".txt": case ".json": case ".bytes": case ".csv": case ".xml": case ".html": case ".htm": case ".yaml": return typeof(TextAsset);
                case ".mat": return typeof(Material);
                case ".shader": return typeof(Shader);
                case ".asset": return typeof(ScriptableObject);
                default: return typeof(GameObject);
            }
        }

        /// <summary>The type to make for an asked type, or null when the asset is not of it (an image also loads as a Sprite).</summary>
        private static Type Loadable(Type natural, Type asked)
        {
            if (asked.IsAssignableFrom(natural)) return natural;
            if (natural.IsAssignableFrom(asked)) return asked;
            if (natural == typeof(Texture2D) && asked == typeof(Sprite)) return asked;
            return null;
        }

        /// <summary>An operation that ends on a later frame, polled by the frame so its completed event fires.</summary>
        private sealed class Waiting : WebRequests.IPending
        {
            private readonly AsyncOperation op;
            internal Waiting(AsyncOperation op) { this.op = op; }
            public bool Poll() { return op.isDone; }
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, KeyValuePair<Hash128, string[]>> bundles;

        internal AssetBundleManifest(Dictionary<string, KeyValuePair<Hash128, string[]>> bundles) { this.bundles = bundles; }

        public string[] GetAllAssetBundles() { return bundles.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray(); }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            KeyValuePair<Hash128, string[]> entry;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out entry) ? entry.Key : new Hash128();
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            KeyValuePair<Hash128, string[]> entry;
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out entry) ? (string[])entry.Value.Clone() : new string[0];
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all, assetBundleName);
            return all.ToArray();
        }

        private void Collect(string name, List<string> all, string root)
        {
            foreach (string dep in GetDirectDependencies(name))
            {
                if (dep == root || all.Contains(dep)) continue;
                all.Add(dep);
                Collect(dep, all, root);
            }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>A 128-bit hash, written as 32 hex digits.</summary>
    public struct Hash128 : IEquatable<Hash128>
    {
        private ulong high, low;

        /// <summary>Reads up to 32 hex digits; missing digits are zero, as are characters that are not hex digits.</summary>
        public static Hash128 Parse(string hashString)
        {
            if (hashString == null) throw new ArgumentNullException("hashString");
            Hash128 h = new Hash128();
            for (int i = 0; i < 32; i++)
            {
                ulong digit = i < hashString.Length ? HexValue(hashString[i]) : 0UL;
                if (i < 16) h.high = (h.high << 4) | digit;
                else h.low = (h.low << 4) | digit;
            }
            return h;
        }

        private static ulong HexValue(char c)
        {
            if (c >= '0' && c <= '9') return (ulong)(c - '0');
            if (c >= 'a' && c <= 'f') return (ulong)(c - 'a' + 10);
            if (c >= 'A' && c <= 'F') return (ulong)(c - 'A' + 10);
            return 0UL;
        }

        public bool isValid { get { return high != 0 || low != 0; } }
        public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
        public bool Equals(Hash128 other) { return high == other.high && low == other.low; }
        public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
        public override int GetHashCode() { return high.GetHashCode() ^ (low.GetHashCode() * 397); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }

    /// <summary>The cache of downloaded asset bundles: one file per url and hash under Application.temporaryCachePath.</summary>
    public static class Caching
    {
        /// <summary>
        /// This is fixed at true in this stub, whereas Unity's Caching.ready is false until the
        /// cache is ready for use.
        /// </summary>
        public static bool ready { get { return true; } }
        public static bool enabled { get { return true; } }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return url != null && hash.isValid && File.Exists(FileFor(url, hash));
        }

        /// <summary>Deletes every cached bundle.</summary>
        public static bool ClearCache()
        {
            try
            {
                if (Directory.Exists(Root)) Directory.Delete(Root, true);
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        private static string Root { get { return Path.Combine(Application.temporaryCachePath, "UnityCache"); } }

        internal static string FileFor(string url, Hash128 hash)
        {
            string tail = url;
            int q = tail.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) tail = tail.Substring(0, q);
            tail = Path.GetFileName(tail.TrimEnd('/'));
            foreach (char c in Path.GetInvalidFileNameChars()) tail = tail.Replace(c, '_');
            byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(url));
            string key = (tail.Length > 0 ? tail + "_" : "") + Convert.ToHexString(digest, 0, 8).ToLowerInvariant();
            return Path.Combine(Root, key, hash.ToString(), "__data");
        }

        internal static byte[] Read(string url, Hash128 hash)
        {
            if (!enabled || !hash.isValid) return null;
            string file = FileFor(url, hash);
            try { return File.Exists(file) ? File.ReadAllBytes(file) : null; }
            catch (IOException) { return null; }
        }

        internal static void Store(string url, Hash128 hash, byte[] data)
        {
            if (!enabled || !hash.isValid) return;
            string file = FileFor(url, hash);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, data);
            }
            catch (IOException e) { Debug.LogWarning("Caching: could not store " + url + ": " + e.Message); }
        }
    }
}
