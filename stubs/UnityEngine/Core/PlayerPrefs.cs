// Stand-in for UnityEngine.PlayerPrefs (typed key store persisted to <PLAYERPREFS_DIR>/playerprefs.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private enum Kind { Int, Float, String }

        private static Dictionary<string, KeyValuePair<Kind, object>> store;

        /// <summary>The folder of the store: env PLAYERPREFS_DIR, else ~/.game-prefs.</summary>
        private static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs");
                return dir;
            }
        }

        /// <summary>
        /// Values live in one JSON file under this folder, whereas Unity keeps them in a platform
        /// store such as the Windows registry.
        /// </summary>
        private static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

        private static Dictionary<string, KeyValuePair<Kind, object>> Store
        {
            get
            {
                if (store == null) Reload();
                return store;
            }
        }

        /// <summary>Drops the in-memory values and reads the file again.</summary>
        internal static void Reload()
        {
            store = new Dictionary<string, KeyValuePair<Kind, object>>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        string type = p.Value.GetProperty("type").GetString();
                        JsonElement v = p.Value.GetProperty("value");
                        if (type == "int") store[p.Name] = new KeyValuePair<Kind, object>(Kind.Int, v.GetInt32());
                        else if (type == "float") store[p.Name] = new KeyValuePair<Kind, object>(Kind.Float, v.GetSingle());
                        else store[p.Name] = new KeyValuePair<Kind, object>(Kind.String, v.GetString());
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
        }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kv in Store)
                    {
                        w.WriteStartObject(kv.Key);
                        switch (kv.Value.Key)
                        {
                            case Kind.Int: w.WriteString("type", "int"); w.WriteNumber("value", (int)kv.Value.Value); break;
                            case Kind.Float: w.WriteString("type", "float"); w.WriteNumber("value", (float)kv.Value.Value); break;
                            default: w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value.Value); break;
                        }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string tmp = path + ".tmp";
                File.WriteAllBytes(tmp, stream.ToArray());
                File.Move(tmp, path, true);
            }
        }

        private static object Get(string key, Kind kind)
        {
            KeyValuePair<Kind, object> e;
            if (key != null && Store.TryGetValue(key, out e) && e.Key == kind) return e.Value;
            return null;
        }

        private static void Set(string key, Kind kind, object value)
        {
            Store[key] = new KeyValuePair<Kind, object>(kind, value);
            // Every set writes the whole file at once in this stub, whereas Unity keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            object v = Get(key, Kind.Int);
            return v == null ? defaultValue : (int)v;
        }

        public static void SetInt(string key, int value) { Set(key, Kind.Int, value); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            object v = Get(key, Kind.Float);
            return v == null ? defaultValue : (float)v;
        }

        public static void SetFloat(string key, float value) { Set(key, Kind.Float, value); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            object v = Get(key, Kind.String);
            return v == null ? defaultValue : (string)v;
        }

        public static void SetString(string key, string value) { Set(key, Kind.String, value ?? ""); }

        public static bool HasKey(string key)
        {
            return key != null && Store.ContainsKey(key);
        }
    }
}
