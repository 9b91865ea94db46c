// Stands in for Xam.Plugins.Settings' CrossSettings: values kept in a JSON file (FilePath, set by
// the host; a file under the temp folder by default) so they last across starts.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plugin.Settings
{
    public sealed class CrossSettings
    {
        /// <summary>
        /// Values persist in this file in the stub, unlike the plugin, which on Android keeps them
        /// in the app's shared preferences.
        /// </summary>
        public static string FilePath { get; set; } = Path.Combine(Path.GetTempPath(), "Gartetro", "settings.json");

        public static CrossSettings Current { get; } = new CrossSettings();

        readonly object _lock = new object();

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (_lock)
                return Read().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_lock)
            {
                var values = Read();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Write(values);
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (_lock)
            {
                var values = Read();
                if (values.Remove(key))
                    Write(values);
            }
        }

        static Dictionary<string, JToken> Read()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>() : new Dictionary<string, JToken>();
        }

        static void Write(Dictionary<string, JToken> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
