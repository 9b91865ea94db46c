// The network setting of the device: every `.example` host the code names is answered by the local
// server at ExampleHostsServer (set by whoever starts it, or from ANDROID_EXAMPLE_HOSTS). The
// in-process HttpClient goes through HttpClient.DefaultProxy, which sends `.example` hosts there
// and bypasses every other host.
using System;
using System.Net;
using System.Net.Http;

namespace Android.Host
{
    public static partial class Phone
    {
        private static Uri _exampleHostsServer;

        /// <summary>The local server for the `.example` hosts, such as http://127.0.0.1:PORT/.</summary>
        public static Uri ExampleHostsServer
        {
            get
            {
                if (_exampleHostsServer == null)
                {
                    var fromEnvironment = System.Environment.GetEnvironmentVariable("ANDROID_EXAMPLE_HOSTS");
                    if (!string.IsNullOrWhiteSpace(fromEnvironment))
                        _exampleHostsServer = new Uri(fromEnvironment);
                }
                return _exampleHostsServer;
            }
            set => _exampleHostsServer = value;
        }

        public static bool IsExampleHost(string host) => host != null && (host == "example" || host.EndsWith(".example", StringComparison.OrdinalIgnoreCase));

        /// <summary>The URI to request: an https `.example` URI is asked for over plain http (the local server has no TLS).</summary>
        internal static Uri RequestUri(Uri uri)
        {
            if (uri.Scheme == Uri.UriSchemeHttps && IsExampleHost(uri.Host))
                return new UriBuilder(uri) { Scheme = Uri.UriSchemeHttp, Port = uri.IsDefaultPort ? -1 : uri.Port }.Uri;
            return uri;
        }

        private static void InstallNetwork()
        {
            HttpClient.DefaultProxy = new ExampleHostsProxy();
        }

        private sealed class ExampleHostsProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }

            public Uri GetProxy(Uri destination) => IsBypassed(destination) ? destination : ExampleHostsServer;

            public bool IsBypassed(Uri host) => !IsExampleHost(host.Host) || ExampleHostsServer == null;
        }
    }
}
