/*
 * Tests push messages on the emulated phone. Depending on login and whether the app is in the
 * background, a message is shown as a notification, handed to the page, or both. Delivery and
 * click reports are posted to the callback URLs in the message. Message handling goes on after a
 * message that cannot be converted.
 */
using System.Linq;
using System.Threading;
using Android.Host;
using Example;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace Gartetro.Tests
{
    public class PushTests : AppTest
    {
        /// <summary>
        /// Every message here carries this report URL, so each row can wait for its POST.
        /// </summary>
        private const string Report = "\"deliveryReportCallback\":\"http://api.gartetroapp.example/report\"";

        /// <summary>
        /// A report counts only if it was a POST to the api host at exactly this path.
        /// </summary>
        private static bool Posted(string path) => AppHost.Server.Requests.Any(r => r.Method == "POST" && r.Host == "api.gartetroapp.example" && r.Path == path);

        /// <summary>
        /// Searches a snapshot of all recorded scripts, not just the last one.
        /// </summary>
        private static bool Js(string text) => Phone.JavaScript.ToList().Any(js => js.Contains(text));

        /// <summary>
        /// Order matters: login, then the permission grant, then page readiness.
        /// </summary>
        private static void LogIn()
        {
            Do("user_isLoggedIn true");
            Do("grant");
            Do("basic_appIsReady");
        }

        [Fact]
        public void BackgroundMessageIsShownAndItsTapReachesPage()
        {
            LogIn();
            Do("pause");
            // The custom key "x" travels in the notification intent's extras, and the badge string
            // "5" becomes the notification number.
            Do("push {\"title\":\"Hi\",\"body\":\"There\",\"badge\":\"5\",\"x\":\"y\"," + Report + ",\"clickDeliveryReportCallback\":\"http://api.gartetroapp.example/click\"}");
            var shown = Phone.Notifications.Single().Notification;
            Assert.Equal(("Hi", "There", 5, "y"), (shown.Title, shown.Text, shown.Number, shown.ContentIntent.Intent.Extras.GetString("x")));
            Assert.Equal(5, Phone.Badge);
            Assert.True(Posted("/report"));
            // Tapping brings the app to the foreground and hands the message to the page marked as
            // shown and clicked; the click report follows asynchronously, hence the wait.
            Do("tap");
            Assert.True(Phone.IsAppInForeground);
            Assert.True(Js("push.messageRecieved(") && Js("\"x\":\"y\"") && Js("\"hasBeenShown\":true,\"showOnOpenApp\":false,\"wasClicked\":true"));
            Assert.True(SpinWait.SpinUntil(() => Posted("/click"), 5000));
        }

        [Theory]
        [InlineData(false, true, "\"title\":\"T\"", false, false)]
        [InlineData(true, true, "\"title\":\"T\"", true, false)]
        [InlineData(true, false, "\"title\":\"T\",\"badge\":\"2\"", false, true)]
        [InlineData(true, false, "\"title\":\"T\",\"showOnOpenApp\":\"true\"", true, false)]
        [InlineData(true, true, "\"badge\":\"2\"", false, true)]
        public void MessageIsShownOrHandedToPage(bool loggedIn, bool background, string data, bool shown, bool toPage)
        {
            if (loggedIn)
                LogIn();
            if (background)
                Do("pause");
            Do("push {" + data + "," + Report + "}");
            Assert.Equal(shown, Phone.Notifications.Any());
            Assert.Equal(toPage, Js("push.messageRecieved("));
            Assert.Equal(toPage, Phone.Badge == 2);
            Assert.True(SpinWait.SpinUntil(() => Posted("/report"), 5000));
        }

        [Fact]
        public void RefreshedTokenWaitsForUserReady()
        {
            Do("user_isLoggedIn true");
            // The token refreshed after the restart is not sent to the page at once; it arrives
            // with the next login status call, even when that call passes false.
            Do("restart");
            Do("token");
            var token = Phone.PushToken;
            Assert.False(Js(token));
            Do("user_isLoggedIn false");
            Assert.True(Js("push.newPushToken('{\"pushToken\":\"" + token));
        }

        [Fact]
        public void UnconvertibleMessageIsTrackedAndServiceGoesOn()
        {
            LogIn();
            // The badge "many" fails to convert and is tracked as a FormatException naming the
            // value, and the next valid message still sets the badge.
            Do("push {\"badge\":\"many\"}");
            Assert.Contains(Crashes.TrackedErrors.ToList(), e => e.Error is System.FormatException && e.Error.Message.Contains("'many'"));
            Do("push {\"badge\":\"3\"}");
            Assert.Equal(3, Phone.Badge);
        }
    }
}
