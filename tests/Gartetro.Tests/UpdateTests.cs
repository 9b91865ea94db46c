/*
 * Tests the app update flow against served content that offers a newer version. It covers the
 * blocking dialog, the skip being remembered across a restart, and the download and install of the
 * package. The rule tests cover an unreachable server, version comparison and updates whose link
 * opens outside the app.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Host;
using Example;
using Gartetro.Droid.Models;
using Gartetro.Droid.Utils;
using Gartetro.Models.Enums;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace Gartetro.Tests
{
    public class UpdateTests : AppTest
    {
        public UpdateTests() : base(www: "www-update") { }

        private static WebPage Page => (WebPage)Xamarin.Forms.Application.Current.MainPage;

        /// <summary>
        /// This counts version checks for this app identifier and version, so it shows how many
        /// times the app asked whether an update exists.
        /// </summary>
        private static int VersionChecks => AppHost.Server.Requests.Count(r => r.Path.StartsWith("/app/version.json?appIdentifier=com.example.normal&appVersion=2.1"));

        /// <summary>Runs the app until the condition holds; the check runs off the main loop, which idles meanwhile.</summary>
        private static void WaitFor(Func<bool> condition)
        {
            // At most 500 rounds of ten milliseconds, about five seconds of app time. If the
            // condition never holds, the loop just ends and the following assertion fails.
            for (int i = 0; i < 500 && !condition(); i++)
                Do("wait 10");
        }

        private static AlertDialog Dialog
        {
            get
            {
                WaitFor(() => Phone.Dialogs.Count > 0);
                // SingleOrDefault throws when more than one dialog is open, so a duplicate update
                // dialog fails the test.
                return (AlertDialog)Phone.Dialogs.SingleOrDefault();
            }
        }

        [Fact]
        public void SkipByLoggedInUserShowsWebViewAndIsKept()
        {
            Assert.Equal(new[] { "Skip", "Update" }, Dialog.ButtonTexts);
            Assert.False(Page.IsWebviewVisible);
            Do("user_isLoggedIn true");
            Do("dialog Skip");
            Assert.True(Page.IsWebviewVisible);
            Do("restart");
            // The second check proves that the restart really asked again. The 300 ms wait then
            // gives a dialog time to appear before asserting that none did.
            WaitFor(() => VersionChecks == 2);
            Do("wait 300");
            Assert.Empty(Phone.Dialogs);
        }

        [Fact]
        public void UpdateDownloadsAndInstallsApk()
        {
            Assert.Equal("Update available", Dialog.Title);
            Do("dialog Update");
            // Choosing Update keeps the web view hidden and shows a progress message until the
            // installer intent for the downloaded package starts.
            Assert.False(Page.IsWebviewVisible);
            Assert.Equal("Updating the app...", Page.PageMessage);
            WaitFor(() => Phone.StartedIntents.Count > 0);
            var install = Phone.StartedIntents.Single();
            Assert.Equal("com.google.android.packageinstaller", install.PackageName);
            Assert.EndsWith("/Download/normal-2.2.apk", install.Intent.Data.ToString());
        }
    }

    public class UpdateRuleTests : AppTest
    {
        [Fact]
        public void UnreachableApiDomainOffersNothing()
        {
            // With the server stopped, the check yields null instead of throwing, and the
            // HttpRequestException is recorded as a tracked error.
            AppHost.Server.Stop();
            Assert.Null(Task.Run(AppUpdateUtility.CheckForUpdate).Result);
            Assert.IsAssignableFrom<System.Net.Http.HttpRequestException>(Crashes.TrackedErrors.Last().Error);
        }

        /// <summary>
        /// Parts compare as numbers, so "2.10" is ahead of "2.1" and "2.0.9" is behind it. A
        /// non-numeric version matches only an identical string and otherwise counts as behind.
        /// </summary>
        [Theory]
        [InlineData("2.1", "2.10", AppVersionCompareState.Behind)]
        [InlineData("2.1", "2.1", AppVersionCompareState.Same)]
        [InlineData("2.1", "2.0.9", AppVersionCompareState.Ahead)]
        [InlineData("beta", "beta", AppVersionCompareState.Same)]
        [InlineData("beta", "2.2", AppVersionCompareState.Behind)]
        public void CompareVersion(string app, string other, AppVersionCompareState expected)
        {
            Assert.Equal(expected, AppUpdateUtility.CompareVersion(app, other));
        }

        /// <summary>
        /// A download link is handed to the browser and reports true. A missing link reports false
        /// and starts nothing.
        /// </summary>
        [Theory]
        [InlineData("https://tenant.example/app", true, "com.android.chrome")]
        [InlineData(null, false, null)]
        public void OtherLinkOpensOutsideApp(string url, bool expected, string package)
        {
            bool? started = null;
            var update = new EnterpriseVersionResponse { Version = "2.2", DownloadUrl = url == null ? null : new Uri(url) };
            AppUpdateUtility.UpdateToVersionAsync(update, ok => started = ok).Wait();
            Assert.Equal(expected, started);
            Assert.Equal(package, Phone.StartedIntents.SingleOrDefault()?.PackageName);
        }
    }
}
