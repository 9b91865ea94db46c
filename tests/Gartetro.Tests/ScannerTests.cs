/*
 * Tests the barcode scanner page opened by scanner_scanBarcode. The requested formats, given as
 * names or reader names, limit what may be scanned. The outcome is sent once to the page as a
 * scanBarcode callback, and the page is then closed.
 */
using System;
using System.Linq;
using Android.Host;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Gartetro.Tests
{
    public class ScannerTests : AppTest
    {
        /// <summary>
        /// Null when no scanner page is open.
        /// </summary>
        private static ZXingScannerPage Scanner => ZXingScannerPage.OpenPages.LastOrDefault();

        [Theory]
        [InlineData("scan 4006381333931 EAN_13", "{\"success\":true,\"status\":\"scanned\",\"result\":\"4006381333931\"}")]
        [InlineData("scan-cancel", "{\"success\":false,\"status\":\"cancelled\",\"result\":null}")]
        public void ScannerPageSendsItsOutcomeAndCloses(string answer, string expected)
        {
            Do("scanner_scanBarcode [\"ean_reader\"]");
            var navigation = (NavigationPage)Scanner.Parent;
            Assert.Equal(Color.FromHex("#1E3A5F"), navigation.BarBackgroundColor);
            // Only the EAN format was asked for, so a QR read is refused.
            Assert.False(Scanner.Scan("QR", BarcodeFormat.QR_CODE));
            Do(answer);
            Assert.Equal($"NativeBridgeCallback.scanner.scanBarcode('{expected}')", Phone.JavaScript.Last());
            Assert.Null(Scanner);
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void ARepeatedReadIsSentOnce()
        {
            Do("scanner_scanBarcode [\"QR_CODE\"]");
            var scanner = Scanner;
            // Both reads run in one main-looper message, yet only one callback reaches the page.
            Android.OS.Looper.MainLooper.Post(() => { scanner.Scan("1", BarcodeFormat.QR_CODE); scanner.Scan("1", BarcodeFormat.QR_CODE); });
            Phone.RunUntilIdle();
            Assert.Single(Phone.JavaScript, script => script.Contains("scanBarcode"));
        }

        [Theory]
        [InlineData("QR_CODE", "QR_CODE")]
        [InlineData("[\"ean_8_reader\",\"CODE_128\",\"nope\"]", "EAN_8,CODE_128")]
        [InlineData("unknown", null)]
        public void OnlyTheAskedFormatsAreAllowed(string formats, string allowed)
        {
            Do("scanner_scanBarcode " + formats);
            var all = string.Join(",", Enum.GetNames(typeof(BarcodeFormat)));
            Assert.Equal(allowed ?? all, string.Join(",", Scanner.Options.PossibleFormats));
            Do("scan-cancel");
        }

        [Theory]
        [InlineData("", "invalid_formats")]
        [InlineData("[\"QR_CODE\"", "failed")]
        public void BadFormatsOpenNoScanner(string formats, string status)
        {
            Do("scanner_scanBarcode " + formats);
            Assert.Null(Scanner);
            Assert.Contains($"\"status\":\"{status}\"", Phone.JavaScript.Last());
        }
    }
}
