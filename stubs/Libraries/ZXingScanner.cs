// Stands in for ZXing.Net.Mobile's scanning options and its Forms scanner page. The camera is the
// device: the host finds the open page in ZXingScannerPage.OpenPages (or the Opened event) and
// calls Scan with what the camera read.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool UseNativeScanning { get; set; }
        public bool AutoRotate { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly List<ZXingScannerPage> OpenPages = new List<ZXingScannerPage>();
        public static event EventHandler Opened;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            Options = options ?? new MobileBarcodeScanningOptions();
        }

        public MobileBarcodeScanningOptions Options { get; }
        public bool IsScanning { get; set; }
        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// The camera read text in a format: raises OnScanResult when this page is scanning and the
        /// options allow the format (an empty list allows every format). Returns whether it did.
        /// </summary>
        public bool Scan(string text, BarcodeFormat format)
        {
            if (!IsScanning || (Options.PossibleFormats.Count > 0 && !Options.PossibleFormats.Contains(format)))
                return false;
            OnScanResult?.Invoke(new Result(text, null, null, format));
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            lock (OpenPages)
                OpenPages.Add(this);
            Opened?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            lock (OpenPages)
                OpenPages.Remove(this);
            base.OnDisappearing();
        }
    }
}
