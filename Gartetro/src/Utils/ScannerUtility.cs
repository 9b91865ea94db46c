/*
 * Builds and shows a modal barcode scanner. CreateBarcodeScanner turns format names into ZXing
 * formats, defaulting to every format, and picks the page to present from. BarcodeScannerPage
 * wraps a ZXingScannerPage in a navigation page coloured like the status bar, with a cancel
 * button. The caller subscribes to OnScanResult or OnCancelled and then calls Show. The first scan
 * or cancel closes the modal and raises exactly one of those events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZXing.Mobile;

namespace Gartetro.Utils
{
    public static class ScannerUtility
    {
        /// <summary>
        /// Maps reader names to ZXing formats; the two Code 39 reader names map to the same format.
        /// </summary>
        public static Dictionary<string, ZXing.BarcodeFormat> BarcodeFormatStrings = new Dictionary<string, ZXing.BarcodeFormat>()
        {
            { "code_128_reader", ZXing.BarcodeFormat.CODE_128 },
            { "ean_reader", ZXing.BarcodeFormat.EAN_13 },
            { "ean_8_reader", ZXing.BarcodeFormat.EAN_8 },
            { "code_39_reader", ZXing.BarcodeFormat.CODE_39 },
            { "code_39_vin_reader", ZXing.BarcodeFormat.CODE_39 },
            { "codabar_reader", ZXing.BarcodeFormat.CODABAR },
            { "upc_reader", ZXing.BarcodeFormat.UPC_A },
            { "upc_e_reader", ZXing.BarcodeFormat.UPC_E },
            { "code_93_reader", ZXing.BarcodeFormat.CODE_93 }
        };

        public static BarcodeScannerPage CreateBarcodeScanner(IEnumerable<string> formats = null, Page caller = null)
        {
            var possibleFormats = new List<ZXing.BarcodeFormat>();
            // Names containing "_reader" are looked up in the table. Any other name is parsed as a
            // case-sensitive ZXing enum name, and unknown names are silently skipped. For example,
            // ["ean_reader", "QR_CODE", "foo"] yields EAN_13 and QR_CODE.
            if (formats != null && formats.Any())
            {
                foreach (var barcodeString in formats)
                {
                    if (barcodeString.Contains("_reader"))
                    {
                        if (BarcodeFormatStrings.ContainsKey(barcodeString))
                        {
                            possibleFormats.Add(BarcodeFormatStrings[barcodeString]);
                        }
                    }
                    else
                    {
                        ZXing.BarcodeFormat format;
                        if (Enum.TryParse<ZXing.BarcodeFormat>(barcodeString, out format))
                        {
                            possibleFormats.Add(format);
                        }

                    }
                }
            }
            // If no names were given, or none matched, every ZXing format is allowed.
            if (!possibleFormats.Any()) possibleFormats = Enum.GetValues(typeof(ZXing.BarcodeFormat)).Cast<ZXing.BarcodeFormat>().ToList();

            // Without an explicit caller, the modal is pushed from the application's main page.
            if (caller == null) caller = GartetroApplication.Current.MainPage;

            return new BarcodeScannerPage(caller, possibleFormats);
        }
    }

    public class BarcodeScannerPage
    {
        ZXing.Net.Mobile.Forms.ZXingScannerPage _scannerPage;
        Xamarin.Forms.NavigationPage _navigationPage;
        /// <summary>
        /// The caller page is held weakly so the scanner does not keep it alive. If the page has
        /// been collected, Show does nothing and Remove only stops scanning.
        /// </summary>
        System.WeakReference<Page> _caller;
        /// <summary>
        /// Set by whichever of cancel or scan result comes first. This ensures only one of
        /// OnCancelled and OnScanResult is raised and Remove runs once.
        /// </summary>
        bool _isCancelling = false;

        public EventHandler OnCancelled;
        public EventHandler<ZXing.Result> OnScanResult;

        public BarcodeScannerPage(Page caller, List<ZXing.BarcodeFormat> possibleFormats)
        {
            _caller = new System.WeakReference<Page>(caller);
            var options = new MobileBarcodeScanningOptions
            {
                UseNativeScanning = true,
                AutoRotate = true,
                PossibleFormats = possibleFormats
            };


            _scannerPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(options);

            var cancelButton = new ToolbarItem { Text = Resources.AppResources.BARCODE_CANCEL };
            cancelButton.Clicked += (s, e) =>
            {
                if (!_isCancelling)
                {
                    _isCancelling = true;
                    Remove();
                    OnCancelled?.Invoke(this, EventArgs.Empty);
                }
            };
            _scannerPage.OnScanResult += (result) =>
            {
                if (!_isCancelling)
                {
                    _isCancelling = true;
                    Remove();
                    OnScanResult?.Invoke(this, result);
                }
            };
            _navigationPage = new Xamarin.Forms.NavigationPage(_scannerPage);
            _navigationPage.BackgroundColor = GartetroApplication.Current.ApplicationColors.StatusBarBackgroundColor;
            _navigationPage.BarBackgroundColor = GartetroApplication.Current.ApplicationColors.StatusBarBackgroundColor;
            _navigationPage.BarTextColor = GartetroApplication.Current.ApplicationColors.StatusBarTextColor;
            _navigationPage.ToolbarItems.Add(cancelButton);
        }

        /// <summary>
        /// The push is marshalled to the main thread, as page navigation requires.
        /// </summary>
        public void Show()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_caller.TryGetTarget(out var _mainPage))
                {
                    await _mainPage.Navigation.PushModalAsync(_navigationPage);
                }
            });
        }

        /// <summary>
        /// Stops scanning, then pops the caller's top modal, relying on the scanner being that
        /// modal. The ModalStack count check avoids popping when no modal is shown.
        /// </summary>
        public void Remove()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_scannerPage != null) _scannerPage.IsScanning = false;
                if (_caller.TryGetTarget(out var _mainPage))
                {
                    if (_mainPage.Navigation.ModalStack.Count > 0) await _mainPage.Navigation.PopModalAsync();
                }
            });
        }
    }
}
