/*
 * Hides the status bar in landscape and shows it in portrait by toggling the full-screen flag on
 * the current activity's window, driven by view sizes that shared code passes in through the
 * Xamarin.Forms dependency service.
 */
using Android.App;
using Android.Views;
using Plugin.CurrentActivity;
using Gartetro.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.DependencyService.DeviceOrientationService))]

namespace Gartetro.Droid.DependencyService
{
    public class DeviceOrientationService : IDeviceOrientationService
    {
        double _oldWidth, _oldHeight;

        public void HideStatusBar()
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            WindowManagerLayoutParams attrs = activity.Window.Attributes;
            // The attributes must be assigned back to the window for the flag change to take
            // effect.
            attrs.Flags |= WindowManagerFlags.Fullscreen; // 0x00000400
            activity.Window.Attributes = attrs;
        }

        public void ShowStatusBar()
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            WindowManagerLayoutParams attrs = activity.Window.Attributes;
            attrs.Flags &= ~WindowManagerFlags.Fullscreen; // ~0x00000400
            activity.Window.Attributes = attrs;
        }

        public void ViewSizeChange(double width, double height)
        {
            // Reacts only when both width and height differ from the last recorded pair. A change
            // in just one is ignored and leaves the stored values as they were. Width greater than
            // height counts as landscape.
            if (width != _oldWidth && height != _oldHeight)
            {
                _oldHeight = height;
                _oldWidth = width;

                if (width > height)
                    HideStatusBar();
                else
                    ShowStatusBar();
            }
        }
    }
}
