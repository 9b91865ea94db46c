// Stand-in for AndroidX Core's ActivityCompat (AndroidX.Core.App): runtime permission requests
// that work the same on every Android version; they go to the device through the activity.
using Android.App;

namespace AndroidX.Core.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        /// <summary>Asks the person; the answer arrives in the activity's OnRequestPermissionsResult.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }

        /// <summary>True when the person denied the permission before without "don't ask again".</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission)
        {
            return activity.ShouldShowRequestPermissionRationale(permission);
        }
    }
}
