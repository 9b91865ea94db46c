// Stand-in for ZXing.Net.Mobile's Android PermissionsHandler: the scanner asks for the camera
// permission through it and awaits the answer, which the activity hands on from its
// OnRequestPermissionsResult.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        /// <summary>The request code of the scanner's permission requests.</summary>
        public const int PermissionRequestCode = 2020;

        private static readonly List<TaskCompletionSource<bool>> _pending = new List<TaskCompletionSource<bool>>();

        /// <summary>Completes the scanner's waiting requests with the person's answer; other request codes are not the scanner's.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode != PermissionRequestCode)
                return;
            TaskCompletionSource<bool>[] waiting;
            lock (_pending)
            {
                waiting = _pending.ToArray();
                _pending.Clear();
            }
            bool granted = grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted);
            foreach (var completion in waiting)
                completion.TrySetResult(granted);
        }
    }
}
