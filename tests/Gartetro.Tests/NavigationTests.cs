/*
 * Tests page loading and navigation. The loader stays until the page is ready, app links open
 * their own page, and taps are routed to browser, launcher or web view. Unreachable or failing
 * pages are retried and then show an error, and back walks history before closing. Log lines are
 * counted before and after a step to measure loads and retries.
 */
using System;
using System.Linq;
using Android.Host;
using Example;
using GarbeVia;
using Xamarin.Forms;
using Xunit;

namespace Gartetro.Tests
{
    public class NavigationTests : AppTest
    {
        private const string Home = "https://normal.gartetroapp.example/#/";

        private static WebPage Page => (WebPage)Application.Current.MainPage;

        private static FastWebView Web => Page.FindByName<FastWebView>("WebView");

        /// <summary>
        /// Counts only lines starting with the prefix, on a snapshot of the log; tests use the
        /// difference around one step.
        /// </summary>
        private static int Count(string prefix) => Phone.Log.ToList().Count(line => line.StartsWith(prefix));

        [Fact]
        public void StartShowsLoaderUntilPageIsReady()
        {
            // At start the status bar colour is set and the loader message shows with no content
            // yet.
            Assert.True(Reported("statusbar: color #FF1E3A5F"));
            Assert.True(Web.IsLoading && Web.LoadingMessage != null && !Web.HasContent);
            Assert.True(Page.ShowPoweredBy);
            Assert.Equal("2.1 (40)", Page.VersionNumber);
            Do("basic_appIsReady");
            Assert.True(Web.HasContent && !Web.IsLoading);
            // Redirecting to another host keeps the content and logs the new page with status 200.
            Do("redirect https://other.example/");
            Assert.True(Web.HasContent && Reported("web: page https://other.example/ (200)"));
        }

        [Theory]
        [InlineData("restart", Home + "news", Home + "news")]
        [InlineData("link", Home + "news", Home + "news")]
        [InlineData("restart", "https://other.example/news", Home)]
        [InlineData("link", "https://other.example/news", Home)]
        public void AppLinkOpensItsPage(string command, string link, string shown)
        {
            Do($"{command} {link}");
            Assert.Equal(shown, Phone.WebView.Url);
        }

        [Theory]
        [InlineData("https://elsewhere.example/", "browser")]
        [InlineData("tel:123", "launcher")]
        [InlineData(Home + "a", "web")]
        public void TapGoesWherePolicySays(string url, string where)
        {
            Do("navigate " + url);
            Assert.Equal(where == "browser", Phone.OpenedInBrowser.Contains(url));
            Assert.Equal(where == "launcher", Phone.OpenedByLauncher.Contains(url));
            Assert.Equal(where == "web", Phone.WebView.Url == url);
        }

        [Fact]
        public void UnreachablePageIsRetriedThenShowsErrorAndReloads()
        {
            var server = Phone.ExampleHostsServer;
            // Port 1 refuses connections, so the load fails four times before the error is shown.
            Phone.ExampleHostsServer = new Uri("http://127.0.0.1:1/");
            Do("navigate " + Home + "a");
            Assert.Equal(4, Count("web: error net::ERR_CONNECTION_REFUSED"));
            Assert.Equal("net::ERR_CONNECTION_REFUSED", Web.Error);
            Phone.ExampleHostsServer = server;
            // After the server is restored and 600 passes, reload clears the error and loads Home.
            Do("wait 600");
            Do("reload");
            Assert.Null(Web.Error);
            Assert.True(Reported("web: page https://normal.gartetroapp.example/ (200)"));
        }

        [Theory]
        [InlineData("navigate https://normal.gartetroapp.example/status/500", "Internal Server Error", 4)]
        [InlineData("navigate https://normal.gartetroapp.example/status/401", null, 4)]
        [InlineData("redirect https://other.example/status/403", "Forbidden", 4)]
        [InlineData("ssl " + Home + "a", "Something went wrong: a network security error occurred", 1)]
        public void PageErrorShows(string line, string error, int loads)
        {
            var before = Count("web: load ");
            Do(line);
            Assert.Equal(loads, Count("web: load ") - before);
            Assert.Equal(error, Web.Error);
        }

        [Theory]
        [InlineData("https://normal.gartetroapp.example/?page=2", true)]
        [InlineData(Home + "login", false)]
        public void BackWalksHistoryThenClosesOnSecondPress(string url, bool walksBack)
        {
            Do("navigate " + url);
            Do("back");
            Assert.Equal(walksBack ? Home : url, Phone.WebView.Url);
            if (walksBack)
                Do("back");
            Assert.True(Reported("toast: Press back again to close the app"));
            Assert.NotNull(Phone.CurrentActivity);
            Do("back");
            Assert.Null(Phone.CurrentActivity);
        }
    }
}
