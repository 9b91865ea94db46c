/*
 * Tests the download popup. It logs the file name, a readable size and an SVG icon chosen from the
 * content type. Its open button raises the open action only once and then disables itself.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xunit;

namespace Gartetro.Tests
{
    public class PopupTests : AppTest
    {
        /// <summary>
        /// Walks the logical tree depth-first, including the element itself, so nested controls can
        /// be found by type.
        /// </summary>
        private static IEnumerable<Element> All(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        [Fact]
        public void OpenButtonRaisesOnOpenFileOnce()
        {
            Do("popup report.pdf application/pdf 1536");
            // 1536 bytes are shown as 1.5 KB, and the PDF type picks the file-pdf icon.
            Assert.Contains("popup: report.pdf, 1.5 KB, resource://Gartetro.Resources.Icons.file-pdf-light.svg?assembly=Gartetro", Phone.Log);
            var popup = Application.Current.MainPage.Navigation.ModalStack.OfType<DownloadPopupPage>().Single();
            var icon = All(popup).OfType<SvgCachedImage>().Single();
            Assert.StartsWith("<svg", icon.SvgText);
            // The second press adds no log line; the button already reads "Opening..." and is
            // disabled.
            Do("popup-open");
            Do("popup-open");
            Assert.Single(Phone.Log, line => line == "popup: open file report.pdf");
            Assert.Equal("Opening...", popup.ButtonText);
            Assert.False(All(popup).OfType<Button>().Single().IsEnabled);
        }

        [Theory]
        [InlineData("IMAGE/PNG", "file-image-light")]
        [InlineData("video/mp4", "file-video-light")]
        [InlineData("audio/mpeg", "file-audio-light")]
        [InlineData("application/zip", "file-archive-light")]
        [InlineData("text/plain", "file-alt-light")]
        public void IconForType(string contentType, string icon)
        {
            Do($"popup a.bin {contentType} 1");
            Assert.EndsWith($"Icons.{icon}.svg?assembly=Gartetro", Phone.Log.Last(line => line.StartsWith("popup:")));
        }
    }
}
