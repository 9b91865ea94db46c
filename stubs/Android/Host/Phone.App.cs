// The host's driving of the app, as Android drives it: the process (its [Application] class),
// the launcher activity and its lifecycle, new intents and links, back, rotation, restart;
// broadcasts to registered receivers; activities started for other apps and their results. Every
// lifecycle call runs on the main loop; host calls from another thread post the work and run the
// loop until idle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Host
{
    public static partial class Phone
    {
        public const string ActionBadgeCountUpdate = "android.intent.action.BADGE_COUNT_UPDATE";

        private static readonly List<Activity> _activities = new List<Activity>();
        private static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter, ReceiverFlags Flags)> _receivers = new List<(Context, BroadcastReceiver, IntentFilter, ReceiverFlags)>();
        private static readonly List<StartedIntent> _pendingResults = new List<StartedIntent>();

        /// <summary>The activity on top, or null when none is running.</summary>
        public static Activity CurrentActivity
        {
            get
            {
                lock (_activities)
                {
                    return _activities.LastOrDefault();
                }
            }
        }

        /// <summary>True while one of the app's activities is resumed.</summary>
        public static bool IsAppInForeground
        {
            get
            {
                lock (_activities)
                {
                    return _activities.Any(a => a.State == ActivityState.Resumed);
                }
            }
        }

        /// <summary>The launcher badge count the app last set (through the badge broadcast).</summary>
        public static int Badge { get; private set; }

        #region Loop

        public static bool RunUntilIdle(int maxMillis = 15000) => Looper.MainLooper.RunUntilIdle(maxMillis);

        public static bool RunUntil(Func<bool> condition, int maxMillis = 15000) => Looper.MainLooper.RunUntil(condition, maxMillis);

        /// <summary>Runs the work on the main loop: posted, and when the caller is the host, the loop is run until idle.</summary>
        internal static void RunOnMain(Action work)
        {
            Looper.MainLooper.Post(work);
            if (!Looper.MainLooper.IsCurrentThread)
                RunUntilIdle();
        }

        #endregion

        #region Launching

        /// <summary>
        /// Starts the app as the launcher does (ACTION_MAIN, CATEGORY_LAUNCHER), or from a link
        /// (ACTION_VIEW with the link as data); the process starts first when it is not running.
        /// A running activity that is not launched anew gets the intent through OnNewIntent.
        /// </summary>
        public static void Launch(string link = null)
        {
            Intent intent;
            if (link == null)
            {
                intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryLauncher);
            }
            else
            {
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
                intent.AddCategory(Intent.CategoryBrowsable);
            }
            intent.SetPackage(Manifest.Package);
            intent.AddFlags(ActivityFlags.NewTask);
            RunOnMain(() => StartOwnActivity(MainLauncherActivityType(), intent));
        }

        /// <summary>The person opens a link that the app handles, while it runs.</summary>
        public static void OpenLink(string url)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            intent.AddCategory(Intent.CategoryBrowsable);
            intent.AddFlags(ActivityFlags.NewTask);
            RunOnMain(() => StartFromSystem(intent));
        }

        /// <summary>The app's activity class with [Activity(MainLauncher = true)].</summary>
        internal static Type MainLauncherActivityType()
        {
            return AppAssemblies.Take(1).SelectMany(SafeTypes).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("The app has no [Activity(MainLauncher = true)]");
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Creates the app's process: its [Application] class (or Application) and its OnCreate.</summary>
        internal static void EnsureProcess()
        {
            if (Application != null)
                return;
            // As Android's runtime does, the process starts in the device's language.
            var culture = new System.Globalization.CultureInfo(Java.Util.Locale.Default.ToLanguageTag());
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = culture;
            var type = AppAssemblies.SelectMany(SafeTypes).FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application = type == null ? new Application() : (Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Report("app", $"process started ({Application.GetType().Name})");
            Application.OnCreate();
        }

        /// <summary>Android starting the intent from outside the app (a link, a notification).</summary>
        private static void StartFromSystem(Intent intent)
        {
            var type = OwnActivityFor(intent);
            if (type != null)
                StartOwnActivity(type, intent);
            else
                StartActivity(null, intent, null);
        }

        private static void StartOwnActivity(Type type, Intent intent)
        {
            EnsureProcess();
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            Activity running;
            lock (_activities)
            {
                running = _activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            }
            // Any running instance of the type is reused, even one that is not on top, when the
            // launch mode is not Multiple or when SingleTop or ClearTop is set. Android reuses a
            // singleTop activity only when it is on top, and ClearTop there also finishes the
            // activities above it. Here those activities stay, the reused activity keeps its place
            // in the list, and an activity above it stays resumed.
            bool reuse = running != null && ((attribute?.LaunchMode ?? LaunchMode.Multiple) != LaunchMode.Multiple || intent.Flags.HasFlag(ActivityFlags.SingleTop) || intent.Flags.HasFlag(ActivityFlags.ClearTop));
            if (reuse)
            {
                if (running.State == ActivityState.Resumed)
                    Pause(running, false);
                Report("activity", $"new intent {type.Name} {intent}");
                running.PerformNewIntent(intent);
                Show(running);
                return;
            }
            var top = CurrentActivity;
            // The old top is paused and stopped before the new activity is created, whereas
            // Android stops it only after the new activity has resumed.
            if (top != null && top.State == ActivityState.Resumed)
                Pause(top, true);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            lock (_activities)
            {
                _activities.Add(activity);
            }
            Report("activity", $"create {type.Name} {intent}");
            activity.PerformCreate(null);
            Report("activity", $"start {type.Name}");
            activity.PerformStart();
            Report("activity", $"resume {type.Name}");
            activity.PerformResume();
        }

        private static void Pause(Activity activity, bool stop)
        {
            Report("activity", $"pause {activity.GetType().Name}");
            activity.PerformPause();
            if (stop)
            {
                Report("activity", $"stop {activity.GetType().Name}");
                activity.PerformStop();
            }
        }

        private static void Show(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
            {
                Report("activity", $"restart {activity.GetType().Name}");
                activity.PerformRestart();
                activity.PerformStart();
            }
            if (activity.State != ActivityState.Resumed)
            {
                Report("activity", $"resume {activity.GetType().Name}");
                activity.PerformResume();
            }
        }

        private static void Teardown(Activity activity)
        {
            if (activity.State == ActivityState.Resumed)
                Pause(activity, false);
            if (activity.State != ActivityState.Stopped && activity.State != ActivityState.Destroyed)
            {
                Report("activity", $"stop {activity.GetType().Name}");
                activity.PerformStop();
            }
            if (activity.State != ActivityState.Destroyed)
            {
                Report("activity", $"destroy {activity.GetType().Name}");
                activity.PerformDestroy();
            }
            List<Dialog> leaked;
            lock (Dialogs)
            {
                leaked = Dialogs.Where(d => d.Context == activity).ToList();
            }
            foreach (var dialog in leaked)
                dialog.Dismiss();
            lock (_activities)
            {
                _activities.Remove(activity);
            }
        }

        internal static void OnActivityFinishing(Activity activity)
        {
            Report("activity", $"finished {activity.GetType().Name}");
            Looper.MainLooper.Post(() =>
            {
                bool wasTop = CurrentActivity == activity;
                // The finished activity is stopped and destroyed before the one below it is
                // restarted, whereas Android resumes the one below first and stops and destroys
                // the finished one afterwards.
                Teardown(activity);
                var below = CurrentActivity;
                if (wasTop && below != null)
                    Show(below);
            });
        }

        internal static void DispatchLifecycle(Activity activity, Action<Application.IActivityLifecycleCallbacks> call)
        {
            var application = Application;
            if (application == null)
                return;
            Application.IActivityLifecycleCallbacks[] callbacks;
            lock (application.LifecycleCallbacks)
            {
                callbacks = application.LifecycleCallbacks.ToArray();
            }
            foreach (var callback in callbacks)
                call(callback);
        }

        #endregion

        #region Person's actions

        /// <summary>The app goes to the background (home): the activity is paused and stopped.</summary>
        public static void Pause()
        {
            RunOnMain(() =>
            {
                var activity = CurrentActivity;
                if (activity != null && activity.State == ActivityState.Resumed)
                    Pause(activity, true);
            });
        }

        /// <summary>The app comes back to the foreground.</summary>
        public static void Resume()
        {
            RunOnMain(() =>
            {
                var activity = CurrentActivity;
                if (activity != null)
                    Show(activity);
            });
        }

        /// <summary>The back button: a cancelable dialog is cancelled, else the activity's OnBackPressed runs.</summary>
        public static void Back()
        {
            RunOnMain(() =>
            {
                Dialog dialog;
                lock (Dialogs)
                {
                    dialog = Dialogs.LastOrDefault();
                }
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        Report("dialog", $"cancelled \"{dialog.Title}\"");
                        dialog.Cancel();
                    }
                    return;
                }
                CurrentActivity?.OnBackPressed();
            });
        }

        /// <summary>The person turns the device a quarter; the screen follows unless the activity fixes its orientation.</summary>
        public static void Rotate()
        {
            RunOnMain(() =>
            {
                DeviceOrientation = DeviceOrientation == Orientation.Portrait ? Orientation.Landscape : Orientation.Portrait;
                Report("device", $"turned to {DeviceOrientation.ToString().ToLowerInvariant()}");
                UpdateScreenOrientation();
            });
        }

        /// <summary>The activities are destroyed (as when the system ends them).</summary>
        public static void Destroy()
        {
            RunOnMain(() =>
            {
                Activity activity;
                while ((activity = CurrentActivity) != null)
                    Teardown(activity);
            });
        }

        /// <summary>The app's process ends and the app is started again, keeping its data.</summary>
        public static void Restart(string link = null)
        {
            // Ending the process first runs every activity's pause, stop and destroy, whereas a
            // process that Android kills gets none of these callbacks.
            Destroy();
            RunOnMain(() =>
            {
                lock (_receivers)
                {
                    _receivers.Clear();
                }
                lock (Dialogs)
                {
                    Dialogs.Clear();
                }
                lock (_pendingResults)
                {
                    _pendingResults.Clear();
                }
                ClearPermissionRequests();
                Java.IO.File.DeleteMarkedFiles();
                Application = null;
                Report("app", "process ended");
            });
            Launch(link);
        }

        #endregion

        #region Orientation

        internal static void OnRequestedOrientationChanged(Activity activity)
        {
            if (activity == CurrentActivity && activity.State != ActivityState.Initialized)
                UpdateScreenOrientation();
        }

        private static void UpdateScreenOrientation()
        {
            var activity = CurrentActivity;
            var target = DeviceOrientation;
            switch (activity?.RequestedOrientation ?? ScreenOrientation.Unspecified)
            {
                case ScreenOrientation.Landscape:
                case ScreenOrientation.SensorLandscape:
                case ScreenOrientation.ReverseLandscape:
                case ScreenOrientation.UserLandscape:
                    target = Orientation.Landscape;
                    break;
                case ScreenOrientation.Portrait:
                case ScreenOrientation.SensorPortrait:
                case ScreenOrientation.ReversePortrait:
                case ScreenOrientation.UserPortrait:
                    target = Orientation.Portrait;
                    break;
                case ScreenOrientation.Locked:
                case ScreenOrientation.Nosensor:
                    target = Configuration.Orientation;
                    break;
            }
            if (target == Configuration.Orientation)
                return;
            Configuration.Orientation = target;
            var (w, h) = (DisplayMetrics.WidthPixels, DisplayMetrics.HeightPixels);
            DisplayMetrics.WidthPixels = target == Orientation.Landscape ? Math.Max(w, h) : Math.Min(w, h);
            DisplayMetrics.HeightPixels = target == Orientation.Landscape ? Math.Min(w, h) : Math.Max(w, h);
            UpdateConfigurationSize();
            Report("screen", $"{target.ToString().ToLowerInvariant()} {DisplayMetrics.WidthPixels}x{DisplayMetrics.HeightPixels}");
            Activity[] alive;
            lock (_activities)
            {
                alive = _activities.ToArray();
            }
            // Every activity in the list is recreated or told of the change at once, whereas
            // Android relaunches an activity in the background only when it comes back to the
            // front.
            foreach (var a in alive)
            {
                var handled = a.GetType().GetCustomAttribute<ActivityAttribute>()?.ConfigurationChanges ?? 0;
                if (handled.HasFlag(ConfigChanges.Orientation) && handled.HasFlag(ConfigChanges.ScreenSize))
                    Looper.MainLooper.Post(() => a.PerformConfigurationChanged(new Configuration(Configuration)));
                else
                    Looper.MainLooper.Post(() => Recreate(a));
            }
        }

        /// <summary>An activity that does not handle the change is destroyed and created again.</summary>
        private static void Recreate(Activity activity)
        {
            if (activity.IsDestroyed)
                return;
            bool resumed = activity.State == ActivityState.Resumed;
            int index;
            lock (_activities)
            {
                index = _activities.IndexOf(activity);
            }
            Teardown(activity);
            var fresh = (Activity)Activator.CreateInstance(activity.GetType());
            fresh.Intent = activity.Intent;
            lock (_activities)
            {
                _activities.Insert(Math.Min(index, _activities.Count), fresh);
            }
            Report("activity", $"create {fresh.GetType().Name} (recreated)");
            // Gets a new, empty Bundle instead of the state saved by the old activity's
            // OnSaveInstanceState, which Android passes to the recreated activity.
            fresh.PerformCreate(new Bundle());
            fresh.PerformStart();
            if (resumed)
                fresh.PerformResume();
        }

        #endregion

        #region Broadcasts

        internal static Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags)
        {
            lock (_receivers)
            {
                _receivers.Add((context, receiver, filter, flags));
            }
            Report("broadcast", $"registered {receiver.GetType().Name} for {string.Join(", ", filter.Actions)}");
            // Always returns null, whereas Android returns the current sticky broadcast that
            // matches the filter, if there is one.
            return null;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException($"Receiver not registered: {receiver.GetType().FullName}");
            }
            Report("broadcast", $"unregistered {receiver.GetType().Name}");
        }

        /// <summary>Delivers the broadcast to the registered receivers on the main loop; the launcher takes the badge broadcast.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            Report("broadcast", $"sent {intent}");
            if (intent.Action == ActionBadgeCountUpdate)
            {
                var extras = intent.Extras;
                Badge = extras?.Get("badge_count") is int count ? count : 0;
                Report("badge", $"{Badge} ({extras?.GetString("badge_count_package_name")}/{extras?.GetString("badge_count_class_name")})");
            }
            if (intent.Package != null && intent.Package != Manifest.Package)
                return;
            List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter, ReceiverFlags Flags)> targets;
            lock (_receivers)
            {
                // Receivers are matched by action only, and their flags are never consulted,
                // whereas Android also matches the filter's categories and data.
                targets = _receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            }
            foreach (var target in targets)
            {
                Looper.MainLooper.Post(() =>
                {
                    bool stillRegistered;
                    lock (_receivers)
                    {
                        stillRegistered = _receivers.Any(r => r.Receiver == target.Receiver);
                    }
                    if (stillRegistered)
                        target.Receiver.OnReceive(target.Context, new Intent(intent));
                });
            }
        }

        #endregion

        #region Activities

        /// <summary>The app's own activity that answers the intent (its component or intent filters), or null.</summary>
        private static Type OwnActivityFor(Intent intent)
        {
            var types = AppAssemblies.Take(1).SelectMany(SafeTypes).Where(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>() != null).ToList();
            if (intent.Component != null)
                return intent.Component.PackageName == Manifest.Package ? types.FirstOrDefault(t => t.FullName == intent.Component.ClassName) : null;
            if (intent.Package != null && intent.Package != Manifest.Package)
                return null;
            foreach (var type in types)
            {
                if (intent.Action == Intent.ActionMain && type.GetCustomAttribute<ActivityAttribute>().MainLauncher && intent.Package == Manifest.Package)
                    return type;
                foreach (var filter in type.GetCustomAttributes<IntentFilterAttribute>())
                {
                    if (!filter.Actions.Contains(intent.Action))
                        continue;
                    if (filter.DataSchemes != null && (intent.Data == null || !filter.DataSchemes.Contains(intent.Data.Scheme)))
                        continue;
                    if (filter.DataHosts != null && (intent.Data == null || !filter.DataHosts.Contains(intent.Data.Host)))
                        continue;
                    // A filter without CATEGORY_DEFAULT can still match here, whereas Android adds
                    // that category to implicit intents passed to startActivity, so such a filter
                    // would not match them.
                    if (intent.Categories.Any(c => !(filter.Categories ?? new string[0]).Contains(c)))
                        continue;
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Starts an activity: the app's own (created or given a new intent on the main loop), or
        /// another app's, which is recorded in StartedIntents and reported; with a request code
        /// the host answers later (AnswerActivityResult).
        /// </summary>
        internal static void StartActivity(Context context, Intent intent, int? requestCode)
        {
            if (context != null && !(context is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
                throw new Android.Util.AndroidRuntimeException("Calling startActivity() from outside of an Activity  context requires the FLAG_ACTIVITY_NEW_TASK flag. Is this really what you want?");
            var own = OwnActivityFor(intent);
            if (own != null)
            {
                Looper.MainLooper.Post(() => StartOwnActivity(own, intent));
                return;
            }
            string package;
            if (intent.Action == Intent.ActionChooser)
                package = "android";
            else
                package = ResolveActivities(intent).FirstOrDefault()?.ActivityInfo.PackageName
                    ?? throw new ActivityNotFoundException($"No Activity found to handle {intent}");
            // Starting another app's activity does not pause or stop the calling activity here,
            // unlike Android. The caller stays resumed while the result is awaited and gets
            // OnActivityResult without being resumed again.
            var started = new StartedIntent(intent, package, requestCode, context as Activity);
            lock (StartedIntents)
            {
                StartedIntents.Add(started);
            }
            if (requestCode.HasValue)
            {
                lock (_pendingResults)
                {
                    _pendingResults.Add(started);
                }
                Report("activity", $"started for result {requestCode} in {package}: {intent}");
            }
            else
            {
                Report("activity", $"opened in {package}: {intent}");
            }
        }

        /// <summary>Requests that wait for an answer from another app (a picked file, a photo).</summary>
        public static IReadOnlyList<StartedIntent> PendingActivityResults
        {
            get
            {
                lock (_pendingResults)
                {
                    return _pendingResults.ToList();
                }
            }
        }

        /// <summary>The other app answers the oldest request started for a result; the activity's OnActivityResult runs.</summary>
        public static void AnswerActivityResult(Result result, Intent data = null)
        {
            StartedIntent started;
            lock (_pendingResults)
            {
                started = _pendingResults.FirstOrDefault() ?? throw new InvalidOperationException("No activity result is awaited");
                _pendingResults.RemoveAt(0);
            }
            RunOnMain(() =>
            {
                Report("activity", $"result {started.RequestCode} {result}{(data != null ? " " + data : "")}");
                started.Activity?.PerformActivityResult(started.RequestCode.Value, result, data);
            });
        }

        /// <summary>
        /// The person picks the camera offered in the oldest chooser awaiting a result and takes a
        /// photo (or video): the camera writes it to the capture's EXTRA_OUTPUT and answers Ok.
        /// </summary>
        public static void TakePhoto()
        {
            var capture = PendingActivityResults.FirstOrDefault()?.Intent.Extras?.GetParcelableArray(Intent.ExtraInitialIntents)?.OfType<Intent>().FirstOrDefault()
                ?? throw new InvalidOperationException("No camera is offered");
            var output = (Android.Net.Uri)capture.Extras.Get(Android.Provider.MediaStore.ExtraOutput);
            System.IO.File.WriteAllBytes(AndroidX.Core.Content.FileProvider.GetFileForUri(output), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            Report("camera", $"{capture.Action} saved to {output}");
            AnswerActivityResult(Result.Ok);
        }

        #endregion
    }
}
