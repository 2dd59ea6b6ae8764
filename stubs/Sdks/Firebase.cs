// Stand-in for the Firebase SDK (Firebase, Firebase.RemoteConfig): dependencies are there; remote values come from a JSON file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.RemoteConfig
{
    /// <summary>
    /// Values are kept as text, as the server sends them. The server is the flat JSON object (key to number, text or
    /// bool) in the file that the environment variable REMOTE_CONFIG_PATH names; without that file a fetch finds nothing.
    /// </summary>
    public static class FirebaseRemoteConfig
    {
        // Each dictionary is replaced whole, never changed, so a continuation on another thread reads a whole one.
        private static Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> fetched = new Dictionary<string, string>();
        private static Dictionary<string, string> current = new Dictionary<string, string>();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            FirebaseRemoteConfig.defaults = defaults.ToDictionary(pair => pair.Key, pair => Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
        }

        /// <summary>Fetches every time; a file that is not a flat JSON object gives a faulted task and fetches nothing.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            var path = Environment.GetEnvironmentVariable("REMOTE_CONFIG_PATH");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return Task.CompletedTask;
            }

            try
            {
                var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
                fetched = values.ToDictionary(pair => pair.Key,
                    pair => pair.Value.ValueKind == JsonValueKind.String ? pair.Value.GetString() : pair.Value.GetRawText());
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static bool ActivateFetched()
        {
            if (fetched.Count == 0)
            {
                return false;
            }

            current = fetched;
            fetched = new Dictionary<string, string>();
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (!current.TryGetValue(key, out value) && !defaults.TryGetValue(key, out value))
            {
                value = "";
            }

            return new ConfigValue(value);
        }
    }

    /// <summary>A remote value as text, read as the type asked for (0 when it does not read as a number).</summary>
    public struct ConfigValue
    {
        private readonly string text;

        internal ConfigValue(string text)
        {
            this.text = text;
        }

        public long LongValue => long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (long)DoubleValue;

        public double DoubleValue => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
    }
}
