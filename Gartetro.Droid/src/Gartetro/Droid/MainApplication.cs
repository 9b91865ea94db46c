/*
 * Android application entry point that initializes the current-activity plugin and registers
 * itself for activity lifecycle callbacks. Each of those callbacks only writes a debug log line
 * under the TAG constant.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Plugin.CurrentActivity;

namespace Gartetro.Droid
{
	[Application]
	public class MainApplication : Application, Application.IActivityLifecycleCallbacks
	{
		private const string TAG = "GARTETRO>>>Application";

		/// <summary>
		/// Constructor form used when the runtime creates this instance from a JNI handle; it only
		/// writes a log line.
		/// </summary>
		public MainApplication(IntPtr handle, JniHandleOwnership transer)
		  :base(handle, transer)
		{
			Log.Debug(TAG, "Application Constructor Called");
		}
		
		public override void OnCreate()
		{
			Log.Debug(TAG, "Application OnCreate");
			base.OnCreate();
			
			// Initialized in OnCreate, before any activity is created, so the plugin can track
			// activities from the first one onward.
			CrossCurrentActivity.Current.Init(this);
			RegisterActivityLifecycleCallbacks(this);
		}
		
		public override void OnTerminate()
		{
			Log.Debug(TAG, "Application OnTerminate");
			base.OnTerminate();
			// Undoes the callback registration made in OnCreate.
			UnregisterActivityLifecycleCallbacks(this);
		}
		
		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
			Log.Debug(TAG, "Application OnActivityCreated");
		}

		public void OnActivityDestroyed(Activity activity)
		{
			Log.Debug(TAG, "Application OnActivityDestroyed");
		}

		public void OnActivityPaused(Activity activity)
		{
			Log.Debug(TAG, "Application OnActivityPaused");
		}

		public void OnActivityResumed(Activity activity)
		{
			Log.Debug(TAG, "Application OnActivityResumed");
		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
			Log.Debug(TAG, "Application OnActivitySaveInstanceState");
		}

		public void OnActivityStarted(Activity activity)
		{
			Log.Debug(TAG, "Application OnActivityStarted");
		}

		public void OnActivityStopped(Activity activity)
		{
			Log.Debug(TAG, "Application OnActivityStopped");
		}
	}
}
