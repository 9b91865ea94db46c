/*
 * Pins the platform-independent rules: navigation routing, query string parsing and formatting,
 * hex colours, status bar content style, byte sizes, parent domains, JavaScript-safe JSON,
 * persisted user settings and localized texts. Several tests change process-wide state, such as
 * the current culture, the resource culture and the settings file path. For that reason the
 * assembly attribute turns off parallel test runs for the whole test assembly.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Gartetro;
using Gartetro.Handler;
using Gartetro.Models;
using Gartetro.Resources;
using Gartetro.Utils;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gartetro.Tests
{
    public class SharedRulesTests
    {
        /// <summary>
        /// The cases fix these outcomes. An unparseable or mailto request, or one marked
        /// external=true, goes external. A non-user navigation stays. So does a blank parent
        /// domain, the same host, a subdomain of the parent domain or a listed login host. A host
        /// that only starts with a trusted name goes external, and a null user-action flag goes
        /// external like a user action.
        /// </summary>
        [Theory]
        [InlineData("not a url", null, true, "gartetroapp.example", WebViewNavigationType.External)]
        [InlineData("mailto:someone@tenant.example", null, true, "gartetroapp.example", WebViewNavigationType.External)]
        [InlineData("https://normal.gartetroapp.example/page?external=true", "https://normal.gartetroapp.example/", true, "gartetroapp.example", WebViewNavigationType.External)]
        [InlineData("https://elsewhere.example/", "https://normal.gartetroapp.example/", false, "gartetroapp.example", WebViewNavigationType.Stay)]
        [InlineData("https://elsewhere.example/", "https://normal.gartetroapp.example/", true, " ", WebViewNavigationType.Stay)]
        [InlineData("https://elsewhere.example/b", "https://elsewhere.example/a", true, "gartetroapp.example", WebViewNavigationType.Stay)]
        [InlineData("https://media.tenant.example/", "https://normal.gartetroapp.example/", true, "tenant.example", WebViewNavigationType.Stay)]
        [InlineData("https://login.gartetrotest.example/", "https://normal.gartetroapp.example/", true, "tenant.example", WebViewNavigationType.Stay)]
        [InlineData("https://login.microsoftonline.com/x", "https://normal.gartetroapp.example/", true, "gartetroapp.example", WebViewNavigationType.Stay)]
        [InlineData("https://login.microsoftonline.com.elsewhere.example/", "https://normal.gartetroapp.example/", true, "gartetroapp.example", WebViewNavigationType.External)]
        [InlineData("https://normal.gartetroapp.example.elsewhere.example/", "https://normal.gartetroapp.example/", true, "gartetroapp.example", WebViewNavigationType.External)]
        [InlineData("https://elsewhere.example/", "https://normal.gartetroapp.example/", null, "gartetroapp.example", WebViewNavigationType.External)]
        public void NavigationType(string request, string current, bool? isUserAction, string parentDomain, WebViewNavigationType expected)
        {
            Assert.Equal(expected, WebViewNavigationUtility.GetNavigationType(request, current, isUserAction, parentDomain));
        }

        /// <summary>
        /// The leading "?" is dropped and %20 is decoded. A part without "=" becomes an empty key
        /// holding the text as its value, and a value is split only at its first "=". Empty parts
        /// still produce a pair.
        /// </summary>
        [Theory]
        [InlineData("?a=1%202", "a=1 2")]
        [InlineData("a=1&b&c=x=y", "a=1|=b|c=x=y")]
        [InlineData("a=1&", "a=1|=")]
        [InlineData("a&&b", "=a|=|=b")]
        public void QueryStringParse(string query, string expected)
        {
            var pairs = HttpUtility.ParseQueryString(query).Select(p => $"{p.Key}={p.Value}");
            Assert.Equal(expected, string.Join("|", pairs));
        }

        /// <summary>
        /// Encoded output writes a space in a key as "+" but a space in a value as "%20". An empty
        /// value keeps its "=", and a null key writes its value alone. ToString(false) skips
        /// encoding, and the key lookup ignores case.
        /// </summary>
        [Fact]
        public void QueryStringFormat()
        {
            var values = new HttpValueCollection { { "a b", "x y" }, { "c", "" }, { null, "bare" } };
            Assert.Equal("a+b=x%20y&c=&bare", values.ToString());
            Assert.Equal("a b=x y&c=&bare", values.ToString(false));
            Assert.Equal("x y", values["A B"]);
        }

        /// <summary>
        /// Three hex digits are expanded and the "#" is optional, while eight digits are read as
        /// alpha first. Any other length, a colour name or null returns the given fallback.
        /// </summary>
        [Theory]
        [InlineData("#fff", "#FFFFFFFF")]
        [InlineData("336699", "#FF336699")]
        [InlineData("#80FF0000", "#80FF0000")]
        [InlineData("#12345", "#00000000")]
        [InlineData("blue", "#00000000")]
        [InlineData(null, "#00000000")]
        public void HexColor(string hex, string expected)
        {
            Assert.Equal(expected, ColorUtility.GetColorFromHex(hex, Color.FromRgba(0, 0, 0, 0)).ToHex());
        }

        /// <summary>
        /// Light text gives Light content and dark text gives Dark. Fully transparent text falls
        /// back to the passed default, here Dark.
        /// </summary>
        [Theory]
        [InlineData("#FFFFFF", StatusBarContentStyle.Light)]
        [InlineData("#333333", StatusBarContentStyle.Dark)]
        [InlineData("#00FFFFFF", StatusBarContentStyle.Dark)]
        public void ContentStyleOfTextColor(string hex, StatusBarContentStyle expected)
        {
            Assert.Equal(expected, ColorUtility.GetStatusBarContentStyle(Color.FromHex(hex), StatusBarContentStyle.Dark));
        }

        [Theory]
        [InlineData(0, "0 B")]
        [InlineData(1023, "1023 B")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(5L * 1024 * 1024 * 1024, "5 GB")]
        public void ByteSize(long bytes, string expected)
        {
            // The invariant culture makes the decimal separator "." whatever the machine's
            // culture. For example, 1536 is 1.5 × 1024 and prints as "1.5 KB", and whole values
            // print without decimals.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(expected, FileUtility.BytesToString(bytes));
        }

        [Theory]
        [InlineData("https://normal.gartetroapp.example/x", "gartetroapp.example")]
        [InlineData("http://localhost:5000/", "localhost")]
        public void ParentDomain(string uri, string expected)
        {
            Assert.Equal(expected, WebViewModel.GetParentDomain(new System.Uri(uri)));
        }

        [Fact]
        public void JavaScriptSafeJson()
        {
            // After JSON serialization, the apostrophe becomes \' and every backslash is doubled
            // again, so the string can sit inside a single-quoted JavaScript literal.
            var token = new PushTokenModel { PushToken = "it's \\ \"x\"" };
            Assert.StartsWith("{\"pushToken\":\"it\\'s \\\\\\\\ \\\\\"x\\\\\"\"", token.ToJavaScriptSafeJson());
        }

        [Fact]
        public void UserAndAccountKeptInSettingsFile()
        {
            // A fresh temp file per run keeps stored values from earlier runs out of the
            // assertions. The file is deleted at the end.
            CrossSettings.FilePath = Path.Combine(Path.GetTempPath(), $"gartetro-tests-{System.Guid.NewGuid()}.json");
            var defaultUri = new System.Uri("https://normal.gartetroapp.example/");
            Assert.False(UserHandler.IsLoggedIn);
            // Until "AccountUri" is stored, the account URI falls back to the default one passed
            // in.
            Assert.Equal(defaultUri, AccountHandler.GetAccountUri(defaultUri));

            UserHandler.Login(true, "da");
            UserHandler.TogglePush(false);
            CrossSettings.Current.AddOrUpdateValue("AccountUri", "https://tenant.gartetroapp.example/");
            Assert.Contains("\"UserDisplayLanguage\": \"da\"", File.ReadAllText(CrossSettings.FilePath));
            Assert.True(UserHandler.IsLoggedIn);
            Assert.False(UserHandler.AllowPush);
            Assert.Equal("tenant.gartetroapp.example", AccountHandler.GetAccountUri(defaultUri).Host);

            // Logging out clears the stored display language as well as the logged-in flag.
            UserHandler.LogOut();
            Assert.False(UserHandler.IsLoggedIn);
            Assert.Null(UserHandler.UserDisplayLanguage);
            File.Delete(CrossSettings.FilePath);
        }

        [Fact]
        public void DanishTexts()
        {
            AppResources.Culture = new CultureInfo("da");
            Assert.Equal("Annuller", AppResources.BARCODE_CANCEL);
            Assert.Equal(3, LocaleUtility.GetListValue(AppResources.LOADING_MESSAGES).Count());
            // The resource culture is reset to English so later tests see English texts.
            AppResources.Culture = new CultureInfo("en");
            Assert.Equal("Cancel", AppResources.BARCODE_CANCEL);
        }
    }
}
