/*
 * Drives the Facebook sharing bridge call through the test app and checks two things: the link
 * handed to the phone, and the status posted back to the page through the JavaScript callback. It
 * also checks that nothing is shared or reported when sharing is switched off or the model is
 * empty.
 */
using System.Linq;
using Android.Host;
using Xunit;

namespace Gartetro.Tests
{
    public class ShareTests : AppTest
    {
        [Theory]
        [InlineData("shared", "success")]
        [InlineData("cancelled", "cancelled")]
        [InlineData("failed", "failed")]
        public void ShareOutcomeReachesThePage(string answer, string status)
        {
            Do("sharing_shareOnFacebook {\"url\":\"https://normal.gartetroapp.example/news\",\"quote\":\"Read\"}");
            Assert.Equal("https://normal.gartetroapp.example/news", Phone.FacebookShareLink);
            Do("share " + answer);
            // The phone's answer words map to page statuses: "shared" becomes "success", while
            // "cancelled" and "failed" pass through unchanged.
            Assert.Equal($"NativeBridgeCallback.sharing.shareOnFacebook('{{\"status\":\"{status}\"}}')", Phone.JavaScript.Last());
        }

        [Theory]
        [InlineData(false, "{\"url\":\"https://normal.gartetroapp.example/news\"}")]
        [InlineData(true, "")]
        public void NothingIsSharedWhenDisabledOrEmpty(bool enabled, string model)
        {
            GartetroApplication.Current.ConfigurationInfo.FacebookSharingEnabled = enabled;
            Do("sharing_shareOnFacebook " + model);
            Assert.Null(Phone.FacebookShareLink);
            Assert.False(Reported("facebook:"));
        }
    }
}
