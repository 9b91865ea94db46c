// The device's system services, by name (Context.GetSystemService).
using System;

namespace Android.Host
{
    public static partial class Phone
    {
        /// <summary>Registered by each area for its service name.</summary>
        private static readonly System.Collections.Generic.Dictionary<string, Func<Java.Lang.Object>> _services = new System.Collections.Generic.Dictionary<string, Func<Java.Lang.Object>>();

        internal static void RegisterService(string name, Func<Java.Lang.Object> service) => _services[name] = service;

        public static Java.Lang.Object GetSystemService(string name) => _services.TryGetValue(name, out var service) ? service() : null;
    }
}
