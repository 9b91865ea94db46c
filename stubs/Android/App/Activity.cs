// Stand-in for android.app.Activity: one screen of the app, driven through its lifecycle by the
// host (Android.Host.Phone) the way Android's Instrumentation drives it. The base lifecycle
// methods tell the application's lifecycle callbacks, as on Android.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public partial class Activity : ContextWrapper
    {
        private ScreenOrientation _requestedOrientation = ScreenOrientation.Unspecified;
        private Window _window;

        public Activity()
        {
        }

        public Intent Intent { get; set; }

        public Window Window => _window ?? (_window = new Window(this));

        /// <summary>Where the lifecycle is now.</summary>
        public ActivityState State { get; internal set; } = ActivityState.Initialized;

        public bool IsDestroyed => State == ActivityState.Destroyed;

        /// <summary>The orientation the activity asks for; the screen follows it (reported).</summary>
        public virtual ScreenOrientation RequestedOrientation
        {
            get => _requestedOrientation;
            set
            {
                _requestedOrientation = value;
                Phone.Report("orientation", $"requested {value}");
                Phone.OnRequestedOrientationChanged(this);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Phone.DispatchLifecycle(this, c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            Phone.DispatchLifecycle(this, c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnResume()
        {
            Phone.DispatchLifecycle(this, c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            Phone.DispatchLifecycle(this, c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            Phone.DispatchLifecycle(this, c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            Phone.DispatchLifecycle(this, c => c.OnActivityDestroyed(this));
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public bool IsFinishing { get; private set; }

        /// <summary>Closes the activity: the host reports it finished, then pauses, stops and destroys it.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Phone.OnActivityFinishing(this);
        }

        public void RunOnUiThread(Action action) => Looper.MainLooper.Run(action);

        /// <summary>The content view, put into the window's decor view.</summary>
        public virtual void SetContentView(View view)
        {
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            decor.AddView(view);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(this, intent, requestCode);

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        /// <summary>
        /// Asks the person for the permissions (a system dialog the host answers); the result comes
        /// to OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Phone.RequestPermissions(this, permissions, requestCode);

        /// <summary>True after the person denied the permission once.</summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => Phone.WasPermissionDenied(permission);

        // Lifecycle entry points for the host.
        internal void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            State = ActivityState.Started;
            OnStart();
        }

        internal void PerformRestart()
        {
            OnRestart();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformResume()
        {
            State = ActivityState.Resumed;
            OnResume();
        }

        internal void PerformPause()
        {
            State = ActivityState.Paused;
            OnPause();
        }

        internal void PerformStop()
        {
            State = ActivityState.Stopped;
            OnStop();
        }

        internal void PerformDestroy()
        {
            State = ActivityState.Destroyed;
            OnDestroy();
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void PerformConfigurationChanged(Configuration newConfig) => OnConfigurationChanged(newConfig);
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }
}
