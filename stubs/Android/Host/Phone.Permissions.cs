// Runtime permissions: a permission is granted only when the manifest declares it and, for a
// dangerous one (from API 23), the person granted it. A request the app makes is kept pending and
// reported (area "permission") until the host answers it as the person would; then the
// activity's OnRequestPermissionsResult runs on the main loop.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;

namespace Android.Host
{
    /// <summary>A permission dialog waiting for the person's answer.</summary>
    public sealed class PermissionRequest
    {
        internal PermissionRequest(Activity activity, int requestCode, string[] permissions)
        {
            Activity = activity;
            RequestCode = requestCode;
            Permissions = permissions;
        }

        public int RequestCode { get; }

        public string[] Permissions { get; }

        internal Activity Activity { get; }
    }

    public static partial class Phone
    {
        private static readonly HashSet<string> DangerousPermissions = new HashSet<string>
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.PostNotifications,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.RecordAudio,
            Android.Manifest.Permission.WriteExternalStorage,
            "android.permission.READ_CONTACTS",
            "android.permission.READ_MEDIA_IMAGES",
            "android.permission.READ_MEDIA_VIDEO"
        };

        private static readonly HashSet<string> _granted = new HashSet<string>();
        private static readonly Dictionary<string, int> _denials = new Dictionary<string, int>();
        private static readonly List<PermissionRequest> _permissionRequests = new List<PermissionRequest>();

        /// <summary>Permission dialogs waiting for an answer, oldest first.</summary>
        public static IReadOnlyList<PermissionRequest> PendingPermissionRequests
        {
            get
            {
                lock (_permissionRequests)
                {
                    return _permissionRequests.ToList();
                }
            }
        }

        public static bool IsPermissionGranted(string permission)
        {
            if (Manifest == null || !Manifest.Permissions.Contains(permission))
                return false;
            // Dangerous permissions here need a runtime grant whenever SdkInt is 23 or more; on
            // Android an app that targets an API level below 23 gets them at install, so they pass
            // this check.
            if (SdkInt < 23 || !DangerousPermissions.Contains(permission))
                return true;
            lock (_granted)
            {
                return _granted.Contains(permission);
            }
        }

        /// <summary>The person grants the permission in the app's settings.</summary>
        public static void GrantPermission(string permission)
        {
            lock (_granted)
            {
                _granted.Add(permission);
                _denials.Remove(permission);
            }
            Report("permission", $"granted {permission}");
        }

        internal static bool WasPermissionDenied(string permission)
        {
            lock (_granted)
            {
                return _denials.TryGetValue(permission, out var count) && count == 1;
            }
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var ask = permissions.Where(p => !IsPermissionGranted(p) && Manifest.Permissions.Contains(p) && SdkInt >= 23 && DangerousPermissions.Contains(p) && !DeniedForGood(p)).Distinct().ToArray();
            if (ask.Length == 0)
            {
                var results = permissions.Select(p => IsPermissionGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
                Report("permission", $"request {requestCode} answered at once: {Describe(permissions, results)}");
                Android.OS.Looper.MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
                return;
            }
            lock (_permissionRequests)
            {
                _permissionRequests.Add(new PermissionRequest(activity, requestCode, permissions));
            }
            Report("permission", $"request {requestCode} asks for {string.Join(", ", ask)}");
        }

        private static bool DeniedForGood(string permission)
        {
            lock (_granted)
            {
                // Two denials make a permission final here at every SdkInt; on Android before 11
                // only the person ticking "Don't ask again" does that, and from 11 a second denial
                // does.
                return _denials.TryGetValue(permission, out var count) && count >= 2;
            }
        }

        /// <summary>The person answers the oldest permission dialog: allow or deny every permission it asks for.</summary>
        public static void AnswerPermissions(bool grant)
        {
            PermissionRequest request;
            lock (_permissionRequests)
            {
                request = _permissionRequests.FirstOrDefault() ?? throw new InvalidOperationException("No permission request is pending");
                _permissionRequests.RemoveAt(0);
            }
            lock (_granted)
            {
                foreach (var permission in request.Permissions.Where(p => Manifest.Permissions.Contains(p) && DangerousPermissions.Contains(p)))
                {
                    if (grant)
                    {
                        _granted.Add(permission);
                        _denials.Remove(permission);
                    }
                    else if (!_granted.Contains(permission))
                    {
                        _denials[permission] = (_denials.TryGetValue(permission, out var count) ? count : 0) + 1;
                    }
                }
            }
            var results = request.Permissions.Select(p => IsPermissionGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
            RunOnMain(() =>
            {
                Report("permission", $"request {request.RequestCode} {(grant ? "allowed" : "denied")}: {Describe(request.Permissions, results)}");
                request.Activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, results);
            });
        }

        private static string Describe(string[] permissions, Permission[] results) => string.Join(", ", permissions.Select((p, i) => $"{p} {results[i]}"));

        private static void ClearPermissionRequests()
        {
            lock (_permissionRequests)
            {
                _permissionRequests.Clear();
            }
        }

        private static void ResetPermissions()
        {
            lock (_granted)
            {
                _granted.Clear();
                _denials.Clear();
            }
            ClearPermissionRequests();
        }
    }
}
