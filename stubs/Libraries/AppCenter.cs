// Stands in for Microsoft.AppCenter, .Analytics and .Crashes: Start keeps what was started, and a
// tracked error is written to standard error and kept in Crashes.TrackedErrors for the reader.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }
        public static Type[] StartedServices { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            StartedServices = StartedServices.Union(services).ToArray();
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static readonly List<(Exception Error, IDictionary<string, string> Properties)> TrackedErrors = new List<(Exception, IDictionary<string, string>)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (TrackedErrors)
                TrackedErrors.Add((exception, properties));
            var details = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Console.Error.WriteLine($"Crashes.TrackError: {exception?.GetType().Name}: {exception?.Message}{details}");
        }
    }
}
