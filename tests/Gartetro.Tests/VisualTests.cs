/*
 * Checks how the activity window follows page requests for status bar colours and orientation.
 * Page colours apply only once the app reports ready, and a reload reverts them. Unreadable
 * colours fall back to the configured colour. Fullscreen alone unlocks landscape and hides the
 * status bar.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Xunit;

namespace Gartetro.Tests
{
    public class VisualTests : AppTest
    {
        private static Android.Views.Window Window => Phone.CurrentActivity.Window;

        private static (string, bool) Bar => (Window.StatusBarColor.ToString(), Window.LightStatusBar);

        [Fact]
        public void StatusBarFollowsThePageWhileContentShows()
        {
            // Starts from an empty colour model, so page colours come only from the bridge calls
            // below.
            new Gartetro.Core.ApplicationEvents().ChangeStatusBarColor(new Gartetro.Models.JavascriptModels.StatusBarColorsModel());
            Do("visual_changeStatusBar {\"background\":\"#ff0000\",\"text\":\"#000\"}");
            // Before basic_appIsReady the configured colour is kept even though the page already
            // asked for red.
            Assert.Equal(("#FF1E3A5F", false), Bar);
            Do("basic_appIsReady");
            Assert.Equal(("#FFFF0000", true), Bar);
            Do("visual_changeStatusBar {\"background\":\"#ffffff\",\"text\":\"#ffffff\"}");
            // White text turns off the light status bar flag, while black text on red turned it
            // on.
            Assert.Equal(("#FFFFFFFF", false), Bar);
            Do("basic_reload");
            Assert.Equal(("#FF1E3A5F", false), Bar);
        }

        /// <summary>
        /// An unreadable background falls back to the configured colour while the readable black
        /// text still sets the light flag. An empty statusBar object falls back for both.
        /// </summary>
        [Theory]
        [InlineData("visual_changeStatusBar {\"background\":\"zz\",\"text\":\"#000\"}", true)]
        [InlineData("basic_appIsReady {\"statusBar\":{}}", false)]
        public void UnreadableColourFallsBackToTheConfiguredOne(string line, bool light)
        {
            Do("basic_appIsReady {\"statusBar\":{\"background\":\"#00ff00\",\"text\":\"#000\"}}");
            Do(line);
            Assert.Equal(("#FF1E3A5F", light), Bar);
        }

        [Fact]
        public void PhoneStaysPortraitUnlessFullscreenAllowsAll()
        {
            Assert.Equal(ScreenOrientation.Portrait, Phone.CurrentActivity.RequestedOrientation);
            // Rotation is ignored while the orientation is locked to portrait.
            Do("rotate");
            Assert.Equal((Orientation.Portrait, false), (Phone.Configuration.Orientation, Window.StatusBarHidden));
            Do("fullscreen");
            Assert.Equal((Orientation.Landscape, true), (Phone.Configuration.Orientation, Window.StatusBarHidden));
            Do("exit-fullscreen");
            Assert.Equal((Orientation.Portrait, false), (Phone.Configuration.Orientation, Window.StatusBarHidden));
        }
    }
}
