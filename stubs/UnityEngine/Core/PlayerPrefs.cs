// Stand-in for Unity's PlayerPrefs: typed values per key, kept in a JSON file (PLAYERPREFS_PATH, default playerprefs.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// The file is {"float": {key: x}, "int": {key: n}, "string": {key: "s"}}, read at first use and written by Save
    /// (the host saves on quit too). A getter on a key of another type gives the default.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Every call takes this lock and may come from any thread, unlike Unity, whose PlayerPrefs
        /// throw when used off the main thread.
        /// </summary>
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Locked(v => v[key] = value);
        public static void SetFloat(string key, float value) => Locked(v => v[key] = value);
        public static void SetString(string key, string value) => Locked(v => v[key] = value ?? "");
        public static bool HasKey(string key) => Locked(v => v.ContainsKey(key));
        public static void DeleteKey(string key) => Locked(v => v.Remove(key));
        public static void DeleteAll() => Locked(v => values = new Dictionary<string, object>());

        /// <summary>Forgets the values held, so the next use reads the file again.</summary>
        internal static void Drop()
        {
            lock (gate)
            {
                values = null;
            }
        }

        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p.Length > 0 ? p : "playerprefs.json";
        private static T Get<T>(string key, T defaultValue) => Locked(v => v.TryGetValue(key, out object x) && x is T t ? t : defaultValue);

        private static T Locked<T>(Func<Dictionary<string, object>, T> use)
        {
            lock (gate)
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    using (JsonDocument doc = JsonDocument.Parse(File.Exists(FilePath) ? File.ReadAllText(FilePath) : "{}"))
                    {
                        foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                        {
                            foreach (JsonProperty p in section.Value.EnumerateObject())
                            {
                                JsonElement e = p.Value;
                                values[p.Name] = section.Name == "int" ? e.GetInt32()
                                    : section.Name == "float" ? e.ValueKind == JsonValueKind.String ? float.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetSingle()
                                    : (object)e.GetString();
                            }
                        }
                    }
                }

                return use(values);
            }
        }

        public static void Save()
        {
            string Kind(object o) => o is int ? "int" : o is float ? "float" : "string";
            var file = Locked(v => new[] { "float", "int", "string" }.ToDictionary(k => k, k => new SortedDictionary<string, object>(v.Where(p => Kind(p.Value) == k).ToDictionary(p => p.Key, p => p.Value))));
            string json = JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals });
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllText(FilePath, json);
            }
        }
    }
}
