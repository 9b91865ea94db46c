/*
 * Tests how web view geolocation prompts and fullscreen video behave on the emulated phone.
 * Location permission and the GPS switch together decide whether a prompt from the app's own
 * origin is allowed. Fullscreen opens a modal page that frees the orientation until it closes.
 */
using System.Linq;
using Android.Content.PM;
using Android.Host;
using GarbeVia;
using Xamarin.Forms;
using Xunit;

namespace Gartetro.Tests
{
    public class DeviceTests : AppTest
    {
        private const string Origin = "https://normal.gartetroapp.example";

        [Fact]
        public void GeolocationIsAllowedOnceLocationPermissionIsGranted()
        {
            // The first prompt stays undecided (null) until the permission request is granted; a
            // later prompt raises no new request.
            Do("geolocation " + Origin);
            Assert.Null(Phone.GeolocationAllowed);
            Do("grant");
            Assert.True(Phone.GeolocationAllowed);
            Do("geolocation " + Origin);
            Assert.Empty(Phone.PendingPermissionRequests);
            Assert.True(Phone.GeolocationAllowed);
        }

        [Theory]
        [InlineData("off", false)]
        [InlineData("on", true)]
        public void GpsSwitchTurnsWebViewGeolocation(string gps, bool allowed)
        {
            // The permission is granted up front so that only the GPS state varies; GPS is
            // switched off first so that "on" is a real change.
            Phone.GrantPermission(Android.Manifest.Permission.AccessFineLocation);
            Do("gps off");
            Do("gps " + gps);
            Do("geolocation " + Origin);
            Assert.Equal(allowed, Phone.GeolocationAllowed);
        }

        [Fact]
        public void FullscreenVideoAllowsEveryOrientationUntilItCloses()
        {
            var activity = Phone.CurrentActivity;
            // Captured before fullscreen so the test can check it is restored on exit and that
            // rotating afterwards has no effect.
            var orientation = activity.RequestedOrientation;
            Do("fullscreen");
            var page = Assert.IsType<FullscreenPage>(Application.Current.MainPage.Navigation.ModalStack.Single());
            Assert.NotNull(page.Content);
            Do("rotate");
            Assert.Equal(ScreenOrientation.Landscape, activity.RequestedOrientation);
            Do("exit-fullscreen");
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Assert.Equal(orientation, activity.RequestedOrientation);
            Do("rotate");
            Assert.Equal(orientation, activity.RequestedOrientation);
        }
    }
}
