/*
 * Applies status bar colors to the current activity's window on Android 5.0 and later, and does
 * nothing on older versions. The background setter treats transparent as a request for the
 * configured default color. The text setter maps the chosen content style onto the
 * light-status-bar flag and leaves the window's other UI flags as they were.
 */
using Android.App;
using Android.Views;
using Plugin.CurrentActivity;
using Gartetro.Core.Interfaces;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(Gartetro.Droid.Core.AppVisuals))]

namespace Gartetro.Droid.Core
{
    public class AppVisuals : IAppVisuals
    {
        public void SetStatusBarBackground(Xamarin.Forms.Color color, ApplicationConfiguration applicationConfiguration)
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                var activity = CrossCurrentActivity.Current.Activity;
                // Transparent works as a sentinel: it is replaced by
                // applicationConfiguration.StatusBarBackgroundColor instead of painting a
                // see-through bar.
                if (color == Xamarin.Forms.Color.Transparent)
                    color = applicationConfiguration.StatusBarBackgroundColor;

                activity.Window.SetStatusBarColor(color.ToAndroid());
            }
        }

        public void SetStatusBarText(Xamarin.Forms.Color color, ApplicationConfiguration applicationConfiguration)
        {

            try
            {
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    var activity = CrossCurrentActivity.Current.Activity;

                    var contentStyle = Gartetro.Utils.ColorUtility.GetStatusBarContentStyle(color, applicationConfiguration.StatusBarContentStyle);

                    // Reading the current flags and changing only LightStatusBar keeps any other
                    // system UI flags already set on the decor view. A Dark content style sets the
                    // flag, which gives dark icons on a light bar; any other style clears it.
                    var flags = activity.Window.DecorView.SystemUiVisibility;
                    if (contentStyle == Gartetro.StatusBarContentStyle.Dark)
                    {
                        if (!flags.HasFlag(SystemUiFlags.LightStatusBar))
                            flags |= SystemUiFlags.LightStatusBar;
                    }
                    else
                    {
                        if (flags.HasFlag(SystemUiFlags.LightStatusBar))
                            flags = flags & ~SystemUiFlags.LightStatusBar;
                    }
                    activity.Window.DecorView.SystemUiVisibility = flags;
                }
            }
            catch { }
        }
    }
}
