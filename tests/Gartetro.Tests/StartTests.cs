/*
 * Checks the state right after launch: the content page URL with its hash route, the NativeBridge
 * interface in the web view, the app identity appended to the user agent, and the app identifier
 * returned by the info bridge call.
 */
using System.Linq;
using Android.Host;
using Example;
using Xunit;

namespace Gartetro.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void LaunchLoadsContentPageWithBridgeAndUserAgent()
        {
            Assert.Equal("https://normal.gartetroapp.example/#/", Phone.WebView.Url);
            Assert.Contains("NativeBridge", Phone.WebView.JavascriptInterfaces.Keys);
            var page = AppHost.Server.Requests.First(r => r.Host == "normal.gartetroapp.example");
            Assert.EndsWith(" Gartetro/2.1 (com.example.normal; 40)", page.Headers["User-Agent"]);
            Assert.Contains("\"AppIdentifier\":\"com.example.normal\"", Do("basic_getAppInfo"));
        }
    }
}
