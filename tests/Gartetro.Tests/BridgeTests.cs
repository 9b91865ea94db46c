/*
 * Tests the bridge between the web page and the native app. Each step is a text line passed to Do;
 * names such as basic_reload pair an area with a method, as the method listing in the first
 * assertion shows. The tests then check the web view, the recorded JavaScript callbacks, phone
 * state or tracked errors. WebView and LastJs are read fresh from shared state, so each assertion
 * depends on the steps before it in the same test.
 */
using System.Linq;
using Android.Host;
using Example;
using GarbeVia;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xunit;

namespace Gartetro.Tests
{
    public class BridgeTests : AppTest
    {
        /// <summary>
        /// Re-read on every access, so it follows the main page even after a restart replaces it.
        /// </summary>
        internal static FastWebView WebView => ((Page)Application.Current.MainPage).FindByName<FastWebView>("WebView");

        /// <summary>
        /// Last() throws when no script has been recorded, so read this only after a step that
        /// emits a callback.
        /// </summary>
        private static string LastJs => Phone.JavaScript.Last();

        /// <summary>
        /// The same local push is sent twice in PushFromThePage: first while logged out, where
        /// nothing appears, and again after login and grant.
        /// </summary>
        private const string LocalPush = "push_sendLocalPush {\"id\":\"1\",\"title\":\"T\",\"body\":\"B\"}";

        [Fact]
        public void BasicCallsShowReloadAndTellOwnPagesOfPauseAndResume()
        {
            // Matched as an exact JSON fragment, so property order and the null Description must
            // stay as written.
            Assert.Contains("{\"Method\":{\"MethodName\":\"appIsReady\",\"Area\":\"basic\"},\"Description\":null,\"Parameters\":[{\"Name\":\"statusBar\",\"Type\":\"statusBar object\",\"Required\":false}]}", Do("basic_getAvailableMethods"));
            Assert.Contains("\"OsVersion\":\"14.0\",\"DeviceName\":\"Pixel 7\",\"DeviceModel\":\"Pixel 7\",\"DeviceManufacturer\":\"Google\",\"NotificationFeatures\":15,\"PushTokenType\":1", Do("basic_getAppInfo"));
            // Being ready for web client configuration does not load the page; only
            // basic_appIsReady makes HasContent true.
            Do("basic_readyForWebClientConfiguration");
            Assert.True(GartetroApplication.Current.ApplicationEvents.IsReadyForWebClientConfiguration);
            Assert.False(WebView.HasContent);
            Do("basic_appIsReady");
            Assert.True(WebView.HasContent);
            // Reload clears the content and requests the app host again, so two requests count:
            // the first load plus the reload.
            Do("basic_reload");
            Assert.False(WebView.HasContent);
            Assert.Equal(2, AppHost.Server.Requests.Count(r => r.Host == "normal.gartetroapp.example"));
            Do("pause");
            Assert.StartsWith("NativeBridgeCallback.basic.onAppPause('", LastJs);
            Do("resume");
            Assert.StartsWith("NativeBridgeCallback.basic.onAppResume('{\"date\":", LastJs);
            // After the redirect to another host, pause emits nothing new, so the last script is
            // still the earlier onAppResume.
            Do("redirect https://elsewhere.example/");
            Do("pause");
            Assert.StartsWith("NativeBridgeCallback.basic.onAppResume", LastJs);
        }

        [Fact]
        public void LoginFlushesQueuedPushKeepsStateAndLogoutClearsIt()
        {
            // Login status comes back as the strings "false" and "true", not as booleans.
            Assert.Equal("false", Do("user_getLoginStatus"));
            // A push received while logged out is held back and delivered, with id "0:1", once
            // login happens, together with a new token callback.
            Do("push {\"badge\":\"3\",\"notification\":{\"title\":\"t\",\"body\":\"b\"}}");
            Do("user_isLoggedIn true");
            Assert.Contains(Phone.JavaScript, js => js.StartsWith("NativeBridgeCallback.push.messageRecieved('{\"id\":\"0:1\",\"title\":\"t\""));
            Assert.Contains(Phone.JavaScript, js => js.StartsWith("NativeBridgeCallback.push.newPushToken('{\"pushToken\":\"" + Phone.PushToken));
            // Login survives a restart, while logout clears badge and token and is also kept
            // across the next restart.
            Do("grant");
            Do("restart");
            Assert.Equal("true", Do("user_getLoginStatus"));
            Do("user_isLoggedOut");
            Assert.Equal((0, null), (Phone.Badge, Phone.PushToken));
            Do("restart");
            Assert.Equal("false", Do("user_getLoginStatus"));
        }

        [Theory]
        [InlineData(true, 33, true)]
        [InlineData(false, 32, false)]
        public void LoginKeepsPushChoiceAndAsksForNotificationsFromAndroid13(bool allowPush, int sdk, bool asks)
        {
            // With sdk 33 the notification permission is requested and with 32 it is not;
            // allowPush alone decides whether a token exists after the restart.
            Do($"sdk {sdk}");
            Do($"user_isLoggedIn {allowPush}");
            Assert.Equal(asks, Phone.PendingPermissionRequests.Any(r => r.Permissions.Contains("android.permission.POST_NOTIFICATIONS")));
            Do("restart");
            Assert.Equal(allowPush, Phone.PushToken != null);
        }

        [Fact]
        public void PushFromThePage()
        {
            Do("push_togglePush true");
            // The token callback carries exactly the value push_getToken returns.
            Assert.Equal($"NativeBridgeCallback.push.newPushToken('{Do("push_getToken")}');", LastJs);
            // The badge set to 7 while paused is not kept: after resume it is still 5.
            Do("push_setBadge 5");
            Do("pause");
            Do("push_setBadge 7");
            Do("resume");
            Assert.Equal(5, Phone.Badge);
            // The local push shows nothing until the user is logged in and the permission is
            // granted.
            Do(LocalPush);
            Assert.Empty(Phone.Notifications);
            Do("user_isLoggedIn true");
            Do("grant");
            Do(LocalPush);
            Assert.Equal("T", Phone.Notifications.Single().Notification.Title);
            Do("push_togglePush false");
            Assert.Equal((0, null), (Phone.Badge, Phone.PushToken));
        }

        [Fact]
        public void ClipboardAndBrowserLink()
        {
            Do("clipboard_copyStringToClipboard it's \"copied\"");
            Assert.Equal("it's \"copied\"", Phone.ClipboardText);
            Do("browser_openlink https://www.example.org/x?y=1");
            var opened = Phone.StartedIntents.Last();
            Assert.Equal(("android.intent.action.VIEW", "https://www.example.org/x?y=1", "com.android.chrome"), (opened.Intent.Action, opened.Intent.DataString, opened.PackageName));
        }

        [Theory]
        [InlineData("basic_appIsReady {\"statusBar\":")]
        [InlineData("visual_changeStatusBar {bad")]
        [InlineData("visual_changeStatusBar")]
        [InlineData("push_sendLocalPush [1]")]
        public void BadArgumentIsTrackedNotThrownIntoThePage(string line)
        {
            // Counted relative to the current total, because earlier steps may already have
            // tracked errors; each bad line must add exactly one and report no " threw " line.
            int before = Crashes.TrackedErrors.Count;
            Do(line);
            Assert.Equal(before + 1, Crashes.TrackedErrors.Count);
            Assert.False(Reported(" threw "));
            // Only the basic_appIsReady row still loads the page despite its broken statusBar
            // argument.
            Assert.Equal(line.StartsWith("basic"), WebView.HasContent);
        }
    }
}
