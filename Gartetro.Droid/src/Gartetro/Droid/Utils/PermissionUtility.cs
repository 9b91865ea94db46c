/*
 * Extension methods on Activity for checking and requesting Android runtime permissions. Checks
 * use the application context. Requests go through ActivityCompat, whose outcome arrives later in
 * the activity's permission result callback under the given permissionCode.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using System.Collections.Generic;
using System.Linq;

namespace Gartetro.Droid.Utils
{
    public static class PermissionUtility
    {
        public static void AskForPermission(this Activity activity, string permission, int permissionCode)
        {
            // An already granted permission means no request is made and no callback follows.
            var hasPermission = HasPermission(activity, permission);

            if (hasPermission)
                return;

            var permissions = new[] { permission };

            var shouldShowRequestPermissionRationale = ActivityCompat.ShouldShowRequestPermissionRationale(activity, permission);

            ActivityCompat.RequestPermissions(activity, permissions, permissionCode);
        }

        public static void AskForPermissions(this Activity activity, IEnumerable<string> permissions, int permissionCode)
        {
            // Only permissions not yet granted are requested, in the order given, and nothing is
            // requested when all are granted. Example: with CAMERA granted and a location
            // permission missing, only the location permission is requested.
            var permissionsNeeded = new List<string>();
            foreach (var p in permissions)
            {
                if (!HasPermission(activity, p))
                    permissionsNeeded.Add(p);
            }

            if (permissionsNeeded.Any())
            {
                var shouldShowRequestPermissionRationale = permissionsNeeded.Any(x => ActivityCompat.ShouldShowRequestPermissionRationale(activity, x));
                ActivityCompat.RequestPermissions(activity, permissionsNeeded.ToArray(), permissionCode);
            }
        }

        public static bool HasPermission(this Activity activity, string permission)
        {
            return ContextCompat.CheckSelfPermission(activity.ApplicationContext, permission) == Permission.Granted;
        }

        /// <summary>
        /// Stops at the first denied permission. An empty list counts as all granted and returns
        /// true.
        /// </summary>
        public static bool HasPermissions(this Activity activity, params string[] permissions)
        {
            foreach (var singlePermission in permissions)
            {
                bool permissionsGranted = ContextCompat.CheckSelfPermission(activity.ApplicationContext, singlePermission) == Permission.Granted;
                if (!permissionsGranted)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
