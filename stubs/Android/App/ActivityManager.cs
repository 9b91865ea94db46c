// Stand-in for android.app.ActivityManager and KeyguardManager: the app process's importance
// (foreground while one of its activities is resumed, else background) and whether the device has
// a secure lock screen (Android.Host.Phone.DeviceSecure, set by the host).
namespace Android.App
{
    public class ActivityManager : Java.Lang.Object
    {
        internal ActivityManager()
        {
        }

        public static void GetMyMemoryState(RunningAppProcessInfo outState)
        {
            outState.Importance = Android.Host.Phone.IsAppInForeground ? Importance.Foreground : Importance.Background;
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    public enum Importance
    {
        Foreground = 100,
        Background = 400
    }

    public class KeyguardManager : Java.Lang.Object
    {
        internal KeyguardManager()
        {
        }

        /// <summary>True when the device is secured with a PIN, pattern or password.</summary>
        public bool IsDeviceSecure => Android.Host.Phone.DeviceSecure;
    }
}
