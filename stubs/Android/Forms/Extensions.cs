// Stand-in for Xamarin.Forms.Platform.Android's ColorExtensions.ToAndroid and the ToView()
// extension that wraps a native Android view as a Xamarin.Forms view.
using System;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            return new AColor(ToByte(self.R), ToByte(self.G), ToByte(self.B), ToByte(self.A));
        }

        private static byte ToByte(double component) => (byte)Math.Round(Math.Clamp(component, 0, 1) * 255);
    }

    /// <summary>A native Android view shown inside Xamarin.Forms' layout.</summary>
    public class NativeViewWrapper : View
    {
        public NativeViewWrapper(AView nativeView)
        {
            NativeView = nativeView;
        }

        public AView NativeView { get; }
    }

    public static class LayoutExtensions
    {
        public static View ToView(this AView view)
        {
            return new NativeViewWrapper(view);
        }
    }
}
