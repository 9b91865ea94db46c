// Stand-in for android.os.Bundle: a map of keyed values carried by intents and saved state.
using System.Collections.Generic;

namespace Android.OS
{
    public partial class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public ICollection<string> KeySet() => new List<string>(_values.Keys);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value?.ToString() : null;

        /// <summary>Any value by key (a Java object here, as on Android), or null.</summary>
        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        internal void Put(string key, object value) => _values[key] = value;

        public void PutAll(Bundle other)
        {
            if (other == null)
                return;
            foreach (var pair in other._values)
                _values[pair.Key] = pair.Value;
        }
    }
}
