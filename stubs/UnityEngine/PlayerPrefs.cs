// Stand-in for the Unity engine (PlayerPrefs): int, float and string values kept in a file,
// playerprefs.json under Application.persistentDataPath, written by Save() and at quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load();
                return values;
            }
        }

        private static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    string type = p.Value.GetProperty("t").GetString();
                    JsonElement v = p.Value.GetProperty("v");
                    if (type == "i") values[p.Name] = v.GetInt32();
                    else if (type == "f") values[p.Name] = v.GetSingle();
                    else values[p.Name] = v.GetString();
                }
            }
            // This stub logs the count of values and the file path on the first read, where
            // Unity's PlayerPrefs logs nothing when it loads.
            Debug.Log("PlayerPrefs: " + values.Count + " values read from " + FilePath);
        }

        /// <summary>Forgets the values held in memory, so that the next read comes from the file (a restart).</summary>
        internal static void Unload() { values = null; }

        public static void Save()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in Values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int) { w.WriteString("t", "i"); w.WriteNumber("v", (int)kv.Value); }
                        else if (kv.Value is float) { w.WriteString("t", "f"); w.WriteNumber("v", (float)kv.Value); }
                        else { w.WriteString("t", "s"); w.WriteString("v", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, ms.ToArray());
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
    }
}
