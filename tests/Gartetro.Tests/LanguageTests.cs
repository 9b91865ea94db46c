/*
 * Tests how the UI language is chosen at start, from a language stored at login or from the device
 * culture. The chosen culture is applied to both the resources and the current UI culture. Texts
 * such as the loader message and the scanner's cancel button follow it.
 */
using System.Globalization;
using System.Linq;
using Gartetro.Handler;
using Gartetro.Resources;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace Gartetro.Tests
{
    public class LanguageTests : AppTest
    {
        [Fact]
        public void DanishDeviceShowsDanishTexts()
        {
            Do("language da-DK");
            // The device language only takes effect after a restart.
            Do("restart");
            var webView = Application.Current.MainPage.FindByName<GarbeVia.FastWebView>("WebView");
            // The loader shows one of several messages, so any of the three Danish texts is
            // accepted.
            Assert.Contains(webView.LoadingMessage, new[] { "Indlæser...", "Gør klar...", "Næsten færdig..." });
            Do("scanner_scanBarcode QR_CODE");
            Assert.Equal("Annuller", ((NavigationPage)ZXingScannerPage.OpenPages.Last().Parent).ToolbarItems[0].Text);
            Do("scan-cancel");
        }

        [Theory]
        [InlineData("da", "en-US", "da")]
        [InlineData(null, "da-DK", "da")]
        [InlineData("!!", "da-DK", "da-DK")]
        [InlineData("!!", "fr-FR", "en-GB")]
        public void LanguageChosenAtStart(string userLanguage, string device, string expected)
        {
            if (userLanguage != null)
                UserHandler.Login(true, userLanguage);
            Do("language " + device);
            Do("restart");
            Assert.Equal(expected, AppResources.Culture.Name);
            Assert.Equal(expected, CultureInfo.CurrentUICulture.Name);
        }
    }
}
