/*
 * Declares the app's launcher activity, which also receives http and https links for one host, and
 * gives GartetroMainActivity this app's own notification and launcher icon resources.
 */
using Android.App;
using Android.Content.PM;
using Gartetro.Droid;

namespace Normal.Droid
{
	/// <summary>
	/// SingleInstance keeps this activity alone in its task, so a link opens the running instance
	/// instead of a new copy. Screen size and orientation changes do not recreate it.
	/// </summary>
	[Activity(Label = "@string/app_name", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, MainLauncher = true, LaunchMode = LaunchMode.SingleInstance)]
    [IntentFilter(
        new[] { Android.Content.Intent.ActionView },
        Categories = new[]
        {
            Android.Content.Intent.CategoryBrowsable,
            Android.Content.Intent.CategoryDefault
        },
        DataHosts = new[]
        {
				"normal.gartetroapp.example"
        },
        AutoVerify = true,
        DataSchemes = new[]
        {
            "http","https"
        })]
    public class MainActivity : GartetroMainActivity
    {
        public override int GetNotificationIconId()
        {
            return Resource.Drawable.ic_stat_ic_notification;
        }

        public override int GetLauncherIconId()
        {
            return Resource.Mipmap.ic_launcher;
        }
    }
}
