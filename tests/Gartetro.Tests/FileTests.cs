/*
 * Tests downloads and file choosing from the web view. The download tests check that the page's
 * cookie reaches the server and that the saved file is opened through a file provider URI by a
 * package chosen from its type. They also check that the stored downloadId is gone afterwards. The
 * chooser tests check camera capture, the effect of permission answers and the URIs handed back to
 * the page.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Webkit;
using Example;
using Xunit;

namespace Gartetro.Tests
{
    public class FileTests : AppTest
    {
        private const string Page = "https://normal.gartetroapp.example/download/";

        /// <summary>
        /// Uses LastOrDefault so tests can assert that nothing was opened at all.
        /// </summary>
        private static StartedIntent Opened => Phone.StartedIntents.LastOrDefault();

        [Theory]
        [InlineData("report.pdf", "application/pdf", "com.android.documentsui")]
        [InlineData("app.apk", "application/vnd.android.package-archive", "com.google.android.packageinstaller")]
        public void DownloadOpensTheFileOrItsInstaller(string file, string type, string opener)
        {
            // A cookie set in the web view for the download path must be sent with the download
            // request.
            CookieManager.Instance.SetCookie(Page, "session=s1; Path=/");
            Do($"download {Page}{file} {type}");
            var request = AppHost.Server.Requests.Last(r => r.Path == "/download/" + file);
            Assert.Equal("session=s1", request.Headers["Cookie"]);
            Assert.Equal(opener, Opened.PackageName);
            Assert.Equal(type, Opened.Intent.Type);
            // The file is handed over as a content URI under Download/, never as a raw file path.
            Assert.Equal("content://com.example.normal.fileprovider/external_files/Download/" + file, Opened.Intent.DataString);
            Assert.DoesNotContain("downloadId", Phone.SecureStorage.Keys);
        }

        [Fact]
        public void Android9AsksForStorageBeforeDownloading()
        {
            // At sdk 28 nothing is downloaded at first; after the deny step, the file is opened
            // only once the later grant arrives.
            Do("sdk 28");
            Do($"download {Page}report.pdf application/pdf");
            Assert.Empty(Phone.Downloads);
            Do("deny");
            Do("grant");
            Assert.EndsWith("/Download/report.pdf", Opened.Intent.DataString);
        }

        [Fact]
        public void FailedDownloadOpensNothing()
        {
            Do($"download {Page}missing.pdf application/pdf");
            Assert.True(Reported("download: failed"));
            Assert.Null(Opened);
            Assert.DoesNotContain("downloadId", Phone.SecureStorage.Keys);
        }

        [Fact]
        public void CompletionOfAnotherDownloadOpensNothing()
        {
            // The stored id 99 belongs to no download enqueued here, so the completion is logged
            // but no file is opened.
            Xamarin.Essentials.SecureStorage.SetAsync("downloadId", "99");
            var manager = (DownloadManager)Phone.GetSystemService(Context.DownloadService);
            manager.Enqueue(new DownloadManager.Request(Android.Net.Uri.Parse(Page + "report.pdf")));
            Phone.RunUntilIdle();
            Assert.True(Reported("download: completed"));
            Assert.Null(Opened);
        }

        [Fact]
        public void PhotoTakenIsHandedToThePage()
        {
            Do("choose image/* capture");
            Do("grant");
            // A captured photo comes back as a file: URI ending in .jpg; stripping the scheme
            // gives a path to a non-empty file.
            Do("result photo");
            var photo = Assert.Single(Phone.ChosenFiles);
            Assert.EndsWith(".jpg", photo);
            Assert.True(new FileInfo(photo.Substring("file:".Length)).Length > 0);
        }

        [Theory]
        [InlineData("*/* multiple", "grant", "ok content://media/1 content://media/2", true, "content://media/1,content://media/2")]
        [InlineData("image/*", "deny", "ok content://media/1", false, "content://media/1")]
        [InlineData("video/*", "grant", "cancel", true, null)]
        public void ChooserAnswerReachesThePage(string input, string permission, string result, bool camera, string expected)
        {
            Do("choose " + input);
            Do(permission);
            Assert.Equal(camera, Opened.Intent.HasExtra(Intent.ExtraInitialIntents));
            Do("result " + result);
            Assert.Equal(expected, Phone.ChosenFiles == null ? null : string.Join(",", Phone.ChosenFiles));
        }
    }
}
