// Stand-in for the Unity engine API (UnityEngine.PlayerPrefs, Resources): not Unity, only what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        static bool loaded;

        internal static void Unload()
        {
            data.Clear();
            loaded = false;
        }

        static Dictionary<string, object> Data
        {
            get
            {
                if (loaded) return data;
                loaded = true;
                string f = UnityHost.PrefsFile;
                if (f == null || !File.Exists(f)) return data;
                foreach (string line in File.ReadAllLines(f))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string k = Unescape(p[1]), v = Unescape(p[2]);
                    if (p[0] == "i") data[k] = int.Parse(v, CultureInfo.InvariantCulture);
                    else if (p[0] == "f") data[k] = float.Parse(v, CultureInfo.InvariantCulture);
                    else data[k] = v;
                }
                return data;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                b.Append(c);
            }
            return b.ToString();
        }

        public static void Save()
        {
            string f = UnityHost.PrefsFile;
            if (f == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in Data)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float fl ? fl.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Escape(kv.Key) + "\t" + Escape(v));
            }
            File.WriteAllLines(f, lines);
        }

        static void Put(string key, object value)
        {
            Data[key] = value;
            // In this stub, every set rewrites the whole file at once. Unity keeps changes in
            // memory and writes them on Save or when the application quits.
            Save();
        }

        static T Get<T>(string key, T defaultValue) { return Data.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly JsonSerializerOptions json = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Converters = { new JsonStringEnumConverter() }
        };

        static string Norm(string p) { return p.Replace('\\', '/').Trim('/'); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            foreach (KeyValuePair<string, Object> a in UnityHost.assets)
                if (string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(a.Value) && a.Value) return a.Value;
            string key = type.FullName + ":" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object c) && c) return c;
            string root = UnityHost.ResourcesRoot, dir = root == null ? null : Path.GetDirectoryName(Path.Combine(root, path));
            if (dir == null || !Directory.Exists(dir)) return null;
            List<string> files = new List<string>(Directory.GetFiles(dir, Path.GetFileName(path) + ".*"));
            files.Sort((a, b) => (b.EndsWith(".json") ? 1 : 0) - (a.EndsWith(".json") ? 1 : 0));
            foreach (string f in files)
            {
                try
                {
                    Object o = FromFile(f, type);
                    if (o != null) return cache[key] = o;
                }
                catch (JsonException)
                {
                }
            }
            return null;
        }

        static Object FromFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object o = null;
            // This stub builds ScriptableObjects by deserializing a .json or .asset file as JSON,
            // unlike Unity, which loads them from assets imported into the build.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && (ext == ".json" || ext == ".asset"))
                o = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, json);
            else if (type.IsAssignableFrom(typeof(TextAsset)) && Array.IndexOf(textExt, ext) >= 0)
                o = new TextAsset(File.ReadAllText(file));
            if (o != null) o.name = Path.GetFileNameWithoutExtension(file);
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            List<Object> r = new List<Object>();
            foreach (KeyValuePair<string, Object> a in UnityHost.assets)
                if ((path == "" || a.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase) || a.Key.Equals(path, StringComparison.OrdinalIgnoreCase))
                    && type.IsInstanceOfType(a.Value) && a.Value) r.Add(a.Value);
            string root = UnityHost.ResourcesRoot, dir = root == null ? null : Path.Combine(root, path);
            if (dir == null || !Directory.Exists(dir)) return r.ToArray();
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                string rel = Norm(Path.GetRelativePath(root, f));
                Object o = Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), type);
                if (o != null && !r.Contains(o)) r.Add(o);
            }
            return r.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(cache))
                if (ReferenceEquals(kv.Value, assetToUnload)) cache.Remove(kv.Key);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            cache.Clear();
            // The operation comes back already done here, whereas Unity's UnloadUnusedAssets runs
            // asynchronously and may finish in a later frame.
            return new AsyncOperation { isDone = true };
        }
    }
}
