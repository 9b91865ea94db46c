/*
 * A WebView subclass that applies fixed settings at construction and installs its own
 * WebViewClient, WebChromeClient and download listener. It bridges page requests to Android
 * activities: file pickers with optional camera or video capture, geolocation prompts and
 * DownloadManager downloads. When a step needs a runtime permission, the pending request is stored
 * in fields and then resumed by OnRequestPermissionsResult. Picker results arrive through
 * OnActivityResult and are delivered to whichever upload callback is pending. The host activity
 * must forward its resume, pause, destroy, activity-result and permission-result calls to the
 * matching public methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using Java.IO;
using Java.Text;
using Java.Util;
using Microsoft.AppCenter.Crashes;
using Gartetro.Models;
using Gartetro.Core.Extensions;
using File = Java.IO.File;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using Gartetro.Droid.Utils.Extensions;
using Android.Views;
using Xamarin.Essentials;
using AndroidX.Core.Content;
using static Gartetro.Resources.AppResources;
using Gartetro.Droid.Utils;
using Gartetro;

namespace GarbeVia.Droid
{
	/**
	 * Advanced WebView for Android that features mostly requested functions implemented
	 * Additionally the AdvancedWebView class handles all aspects of app lifecycle
	 */
	public class AdvancedWebView : WebView
	{
		/// <summary>
		/// Package whose system settings page is opened when DownloadManager rejects a request with
		/// IllegalArgumentException.
		/// </summary>
		public static readonly string PACKAGE_NAME_DOWNLOAD_MANAGER = "com.android.providers.downloads";

		/// <summary>
		/// Request codes tell apart the results that the host activity forwards to OnActivityResult
		/// and OnRequestPermissionsResult; each permission code selects one branch there.
		/// </summary>
		protected static readonly int REQUEST_CODE_FILE_PICKER = 51426;
		protected static readonly int REQUEST_PERMISSION_CAMERA_FILEPICKER = 14213;
		protected static readonly int REQUEST_PERMISSIONS_WRITE_FILEDOWNLOAD = 14214;
		protected static readonly int REQUEST_PERMISSION_GEOLOCATION = 14215;

		protected static readonly string DATABASES_SUB_FOLDER = "/databases";
		protected static readonly string LANGUAGE_DEFAULT_ISO3 = "eng";
		protected static readonly string CHARSET_DEFAULT = "UTF-8";

		/// <summary>
		/// Evaluated once when the class is first used; it must match a FileProvider authority
		/// declared for this package, or GetUriForFile in CreateFileCaptures throws.
		/// </summary>
		protected static readonly string FILEPROVIDER_AUTHORITY = Application.Context.PackageName + ".fileprovider";

		/// <summary>
		/// Browsers.GetAlternative accepts an installed, enabled application only if its package
		/// name appears in this list.
		/// </summary>
		protected static string[] ALTERNATIVE_BROWSERS = new[] { "org.mozilla.firefox", "com.android.chrome", "com.opera.browser", "org.mozilla.firefox_beta", "com.chrome.beta", "com.opera.browser.beta" };

		/// <summary>
		/// SetListener can replace this code; both OnActivityResult and every
		/// StartActivityForResult call in this class use it, so they always agree.
		/// </summary>
		protected int _mRequestCodeFilePicker = REQUEST_CODE_FILE_PICKER;

		/// <summary>
		/// Held weakly so this view does not keep a destroyed activity alive; it stays null when
		/// the view was built from a non-Activity context.
		/// </summary>
		protected WeakReference<Activity> _mActivity;
		protected WeakReference<LocationManager> _mLocationManager;
		/// <summary>
		/// Persistent headers merged into every LoadUrl call until they are removed; keys are
		/// unique, so adding a name again replaces its value.
		/// </summary>
		protected readonly Dictionary<string, string> _mHttpHeaders = new Dictionary<string, string>();

		/// <summary>
		/// At most one of these receives the picker result: the first gets a single Uri, the second
		/// gets a Uri array. Each is cleared to null once it has been answered.
		/// </summary>
		protected IValueCallback _mFileUploadCallbackFirst;
		protected IValueCallback _mFileUploadCallbackSecond;

		/// <summary>
		/// Time in milliseconds of the last SetLastError call; 0 until then, so HasError is false
		/// at start.
		/// </summary>
		protected long _mLastError;

		/// <summary>
		/// The chooser intent built by OpenFileInput; it is kept so the permission result can
		/// reopen it, and it is cleared after every activity result.
		/// </summary>
		protected Intent _mFileUploadIntent;

		/// <summary>
		/// Download arguments parked while the storage permission prompt is shown;
		/// OnRequestPermissionsResult reads and clears them before it retries.
		/// </summary>
		protected Context _mFileDownloadContext;
		protected string _mFileDownloadFromUrl;
		protected string _mFileDownloadToFilename;

		/// <summary>
		/// Geolocation request parked while the location permission prompt is shown.
		/// </summary>
		protected GeolocationPermissions.ICallback _mGeolocationCallback;
		protected string _mGeolocationOrigin;

		public IListener MListener
		{
			get;
			private set;
		}

		/// <summary>
		/// Clients passed to the SetWebViewClient or SetWebChromeClient overrides are only stored
		/// here; they are never installed on the base WebView.
		/// </summary>
		public WebViewClient MCustomWebViewClient
		{
			get;
			private set;
		}

		public WebChromeClient MCustomWebChromeClient
		{
			get;
			private set;
		}

		/// <summary>
		/// Re-raised from the internal chrome client so hosts can subscribe on the view itself.
		/// </summary>
		public event EventHandler<EnterFullScreenRequestedEventArgs> EnterFullscreenRequested;
		public event EventHandler ExitFullscreenRequested;

		/// <summary>
		/// Bare file extensions in accept types also enable camera or video capture, alongside MIME
		/// prefixes.
		/// </summary>
		protected static readonly string[] _uploadImageFileTypes = new[] { ".png", ".jpg", ".jpeg" };
		protected static readonly string[] _uploadVideoFileTypes = new[] { ".mp4" };

		/// <summary>
		/// Temp files that capture apps write into. HasCapturedMedia and GetCapturedMediaPath check
		/// them after the picker returns.
		/// </summary>
		private File _mCapturedImageFile;
		private File _mCapturedVideoFile;

		public AdvancedWebView(Context context)
				: base(context)
		{
			Init(context);
		}

		public AdvancedWebView(Context context, IAttributeSet attrs)
				: base(context, attrs)
		{
			Init(context);
		}

		public AdvancedWebView(Context context, IAttributeSet attrs, int defStyleAttr)
				: base(context, attrs, defStyleAttr)
		{
			Init(context);
		}

		/// <summary>
		/// Runtime re-wrap constructor: it reports a tracked error carrying the handle and
		/// ownership values and does not run Init, so none of the settings or clients below are
		/// applied.
		/// </summary>
		public AdvancedWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			var parameters = new Dictionary<string, string>();
			parameters.Add("IntPtr", javaReference.ToString());
			parameters.Add("JniHandleOwnership", transfer.ToString());

			Crashes.TrackError(new System.Exception("Maybe White screen"), parameters);
		}

		protected void Init(Context context)
		{
			// Only an Activity context can start pickers or ask for permissions; with any other
			// context _mActivity stays null.
			if (context is Activity)
			{
				_mActivity = new WeakReference<Activity>((Activity)context);
			}

			Focusable = true;
			FocusableInTouchMode = true;
			SaveEnabled = true;

			string databaseDir = context.FilesDir.Path;
			// Takes the parent of the files directory and appends the databases folder, so a path
			// ending in "app/files" becomes "app/databases".
			string databasePath = databaseDir.Substring(0, databaseDir.LastIndexOf("/")) + DATABASES_SUB_FOLDER;

			// File access from content and file URLs is switched off; SetAllowAccessFromFileUrls
			// changes nothing below API 16.
			Settings.AllowFileAccess = false;
			SetAllowAccessFromFileUrls(Settings, false);

			Settings.BuiltInZoomControls = true;
			Settings.DisplayZoomControls = false;

			Settings.JavaScriptEnabled = true;
			Settings.DomStorageEnabled = true;

			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.JellyBeanMr2) < 0)
			{
				Settings.SetRenderPriority(WebSettings.RenderPriority.High);
			}

			Settings.DatabaseEnabled = true;
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Kitkat) < 0)
			{
				Settings.DatabasePath = databasePath;
			}

			// The initial geolocation setting follows the device location switch;
			// OnLocationProviderChanged updates it later.
			_mLocationManager = new WeakReference<LocationManager>((LocationManager)context.GetSystemService(Context.LocationService));
			SetGeolocationEnabled(IsDeviceLocationEnabled());

			SetMixedContentAllowed(Settings, true);

			// Needed to allow cookies
			SetCookiesEnabled(true);
			SetThirdPartyCookiesEnabled(true);

			// Setting up custom clients
			var customWebChromeClient = new AdvancedWebChromeClient(this);
			// The overrides of these setters only record clients, so the base methods must be
			// called here to install the internal clients.
			base.SetWebViewClient(new AdvancedWebViewClient(this));
			base.SetWebChromeClient(customWebChromeClient);
			base.SetDownloadListener(new AdvancedWebViewDownloadListener(this));

			// These handlers forward to this view's own events.
			customWebChromeClient.EnterFullscreenRequested += OnEnterFullscreenRequested;
			customWebChromeClient.ExitFullscreenRequested += OnExitFullscreenRequested;

			// Subscribing to the application-wide event gives it a reference to this view;
			// OnDestroy removes the handler again.
			var appEvents = GartetroApplication.Current.ApplicationEvents;
			appEvents.OnLocationProviderChanged += OnLocationProviderChanged;
		}

		public void SetListener(IListener listener)
		{
			SetListener(listener, REQUEST_CODE_FILE_PICKER);
		}

		public void SetListener(IListener listener, int requestCodeFilePicker)
		{
			MListener = listener;
			_mRequestCodeFilePicker = requestCodeFilePicker;
		}

		/// <summary>
		/// Stores the client and does not install it, which keeps the internal
		/// AdvancedWebViewClient in place.
		/// </summary>
		public override void SetWebViewClient(WebViewClient client)
		{
			MCustomWebViewClient = client;
		}

		public override void SetWebChromeClient(WebChromeClient client)
		{
			MCustomWebChromeClient = client;
		}

		/// <summary>
		/// Uses the GPS flag from the event to toggle WebView geolocation.
		/// </summary>
		private void OnLocationProviderChanged(object sender, LocationChangedModel locationChangedModel)
		{
			SetGeolocationEnabled(locationChangedModel.IsGpsEnabled);
		}

		public bool MGeolocationEnabled { get; private set; }

		/// <summary>
		/// Keeps MGeolocationEnabled in step with the WebSettings flag, since the flag itself is
		/// not read back here.
		/// </summary>
		public void SetGeolocationEnabled(bool enabled)
		{
			Settings.SetGeolocationEnabled(enabled);
			MGeolocationEnabled = enabled;
		}

		/// <summary>
		/// Reads the location switch only on API 28+ while the LocationManager is still reachable;
		/// below API 28, when the manager is gone, or on any exception it reports true.
		/// </summary>
		public bool IsDeviceLocationEnabled()
		{
			try
			{
				if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.P) >= 0)
				{
					if (_mLocationManager.TryGetTarget(out LocationManager locationManager))
					{
						return locationManager.IsLocationEnabled;
					}

					return true;
				}
			}
			catch { }

			return true;
		}

		/// <summary>
		/// Does nothing when no activity is attached or the activity was collected.
		/// </summary>
		protected void SetGeolocationDatabasePath()
		{
			if (_mActivity != null && _mActivity.TryGetTarget(out Activity a) == true)
			{
				Settings.SetGeolocationDatabasePath(a.FilesDir.Path);
			}
		}

		/**
		 * Use this method to load html data into the WebView.
		 * This also allows loading data URI's greater than 2MB, which otherwise fails when loaded directly into
		 * the webview via {@link #loadUrl(String)}.
		 *
		 * @param html the html data to load
		 */
		public void LoadHtml(string html)
		{
			LoadHtml(html, null);
		}

		/**
		 * Use this method to load html data into the WebView.
		 * This also allows loading data URI's greater than 2MB, which otherwise fails when loaded directly into
		 * the webview via {@link #loadUrl(String)}.
		 *
		 * @param html    the html data to load
		 * @param baseUrl the URL to use as the page's base URL. If null defaults to 'about:blank'
		 */
		public void LoadHtml(string html, string baseUrl)
		{
			LoadHtml(html, baseUrl, null);
		}

		/**
		 * Use this method to load html data into the WebView.
		 * This also allows loading data URI's greater than 2MB, which otherwise fails when loaded directly into
		 * the webview via {@link #loadUrl(String)}.
		 *
		 * @param html       the html data to load
		 * @param baseUrl    the URL to use as the page's base URL. If null defaults to 'about:blank'
		 * @param historyUrl the URL to use as the history entry. If null defaults to 'about:blank'. If non-null, this
		 *                   must be a valid URL.
		 */
		public void LoadHtml(string html, string baseUrl, string historyUrl)
		{
			LoadHtml(html, baseUrl, historyUrl, "utf-8");
		}

		/**
		 * Use this method to load html data into the WebView.
		 * This also allows loading data URI's greater than 2MB, which otherwise fails when loaded directly into
		 * the webview via {@link #loadUrl(String)}.
		 *
		 * @param html       the html data to load
		 * @param baseUrl    the URL to use as the page's base URL. If null defaults to 'about:blank'
		 * @param historyUrl the URL to use as the history entry. If null defaults to 'about:blank'. If non-null, this
		 *                   must be a valid URL.
		 * @param encoding   the encoding to use when displaying the page.
		 */
		public void LoadHtml(string html, string baseUrl, string historyUrl, string encoding)
		{
			// A null baseUrl or historyUrl is passed on unchanged to LoadDataWithBaseURL.
			LoadDataWithBaseURL(baseUrl, html, "text/html", encoding, historyUrl);
		}

		/**
		 * Needs to be called when the parent activity receives onResume()
		 */
		public void OnResume()
		{
			// PauseTimers and ResumeTimers act on all WebViews in the process, not only this one.
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Honeycomb) >= 0)
			{
				base.OnResume();
			}

			ResumeTimers();
		}

		/**
		 * Needs to be called when the parent activity receives onPause()
		 */
		public void OnPause()
		{
			// Timers are paused before the base pause, the reverse of the order in OnResume.
			PauseTimers();
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Honeycomb) >= 0)
			{
				base.OnPause();
			}
		}

		/**
		 * Needs to be called when the parent activity receives onDestroy()
		 * This removes parent from WebView, removes all child Views, and destroys WebView.
		 * Do not touch the WebView after calling this method
		 */
		public void OnDestroy()
		{
			// With no parent the cast yields null and RemoveView throws; the exception is
			// swallowed so destruction still goes on.
			try
			{
				((ViewGroup)Parent).RemoveView(this);
			}
			catch { }

			try
			{
				RemoveAllViews();
			}
			catch { }

			// The handler is removed before Destroy so the app-level event no longer holds this
			// view.
			GartetroApplication.Current.ApplicationEvents.OnLocationProviderChanged -= OnLocationProviderChanged;
			Destroy();
		}

		/**
		 * Needs to be called from the parent activity's onActivityResult method
		 */
		public void OnActivityResult(int requestCode, Result resultCode, Intent intent)
		{
			// Handle File Uploads
			if (requestCode == _mRequestCodeFilePicker)
			{
				// A returned intent with Ok is a pick from the file app; Ok without an intent
				// falls to the captured-media branch below.
				if (intent != null && resultCode == Result.Ok)
				{
					if (_mFileUploadCallbackFirst != null)
					{
						_mFileUploadCallbackFirst.OnReceiveValue(intent.Data);
						_mFileUploadCallbackFirst = null;
					}
					else if (_mFileUploadCallbackSecond != null)
					{
						// Priority: a single DataString Uri, then every ClipData item for
						// multi-select, then the captured photo or video. The array stays null if
						// none of these yields a value.
						Uri[] dataUris = null;

						try
						{
							if (!string.IsNullOrWhiteSpace(intent.DataString))
							{
								dataUris = new Uri[] { Uri.Parse(intent.DataString) };
							}
							else
							{
								// ClipData carries several picked items on API 16+; a selection of
								// 3 files yields an array of 3 Uris in item order.
								if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.JellyBean) >= 0 && intent.ClipData != null)
								{
									var numSelectedFiles = intent.ClipData.ItemCount;
									dataUris = new Uri[numSelectedFiles];

									for (var i = 0; i < numSelectedFiles; i++)
									{
										dataUris[i] = intent.ClipData.GetItemAt(i).Uri;
									}
								}
							}

							// Capture new photo/video
							if (dataUris == null && HasCapturedMedia())
							{
								// Parsing the captured path is guarded separately, so a failure
								// leaves dataUris null and the callback receives null.
								try
								{
									dataUris = new Uri[] { Uri.Parse(GetCapturedMediaPath()) };
								}
								catch { }
							}
						}
						catch (Exception e)
						{
							Crashes.TrackError(e);
						}

						// Always called, even with null, so the page's pending file input is
						// finished.
						_mFileUploadCallbackSecond.OnReceiveValue(dataUris);
						_mFileUploadCallbackSecond = null;
					}
				}
				else if (resultCode == Result.Ok && HasCapturedMedia())
				{
					// Capture apps often return no intent, so the temp file written through
					// ExtraOutput is the result when it holds data.
					if (_mFileUploadCallbackFirst != null)
					{
						_mFileUploadCallbackFirst.OnReceiveValue(Uri.Parse(GetCapturedMediaPath()));
						_mFileUploadCallbackFirst = null;
					}
					else if (_mFileUploadCallbackSecond != null)
					{
						Uri[] dataUris = null;

						try
						{
							dataUris = new Uri[] { Uri.Parse(GetCapturedMediaPath()) };
						}
						catch { }

						_mFileUploadCallbackSecond.OnReceiveValue(dataUris);
						_mFileUploadCallbackSecond = null;
					}
				}
				else
				{
					// On cancel, or on a result with neither data nor captured media, the pending
					// callback receives null.
					if (_mFileUploadCallbackFirst != null)
					{
						_mFileUploadCallbackFirst.OnReceiveValue(null);
						_mFileUploadCallbackFirst = null;
					}
					else if (_mFileUploadCallbackSecond != null)
					{
						_mFileUploadCallbackSecond.OnReceiveValue(null);
						_mFileUploadCallbackSecond = null;
					}
				}
			}

			// Reset for every request code, so the capture files and chooser are dropped even when
			// the result was meant for another request.
			_mCapturedImageFile = null;
			_mCapturedVideoFile = null;

			_mFileUploadIntent = null;
		}

		/**
		 * Needs to be called from the parent activity's onRequestPermissionsResult method
		 */
		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			// Once the camera permission is decided, the stored chooser is reopened: with the
			// camera entries if every permission was granted, otherwise only the plain file intent
			// wrapped in ExtraIntent.
			if (requestCode == REQUEST_PERMISSION_CAMERA_FILEPICKER)
			{
				if (_mFileUploadIntent != null)
				{
					if (_mActivity.TryGetTarget(out Activity a))
					{
						// An empty grantResults array also counts as all granted, because All is
						// true for an empty sequence.
						bool hasAllPermissions = grantResults.All(x => x == Permission.Granted);

						if (hasAllPermissions == true)
						{
							OpenFileInputWithCamera();
						}
						else
						{
							// The inner GET_CONTENT intent stored by OpenFileInput; it is shown in
							// a fresh chooser without capture options.
							var fileOptions = (Intent)_mFileUploadIntent.Extras.Get(Intent.ExtraIntent);
							a.StartActivityForResult(Intent.CreateChooser(fileOptions, FILES_CHOOSER_TITLE), _mRequestCodeFilePicker);
						}
					}
				}
			}
			else if (requestCode == REQUEST_PERMISSIONS_WRITE_FILEDOWNLOAD)
			{
				if (_mFileDownloadContext != null)
				{
					// The fields are copied and cleared before the retry, so a second prompt
					// inside HandleDownloadAsync can store new values without clashing.
					Context context = _mFileDownloadContext;
					string fromUrl = _mFileDownloadFromUrl, toFilename = _mFileDownloadToFilename;
					_mFileDownloadContext = null;
					_mFileDownloadFromUrl = null;
					_mFileDownloadToFilename = null;
					HandleDownloadAsync(context, fromUrl, toFilename);
				}
			}
			else if (requestCode == REQUEST_PERMISSION_GEOLOCATION)
			{
				// The stored callback is granted whatever grantResults contains; the pending pair
				// is cleared afterwards in every case.
				if (_mGeolocationOrigin != null && _mGeolocationCallback != null)
				{
					GeolocationCallback(_mGeolocationOrigin, _mGeolocationCallback);
				}

				_mGeolocationCallback = null;
				_mGeolocationOrigin = null;
			}
		}

		/**
		 * Set a custom HTTP header to be delivered with the request for the WebPage itself
		 * at the next call to loadUrl(String url). The header will be delivered only for
		 * the initial request, redirects will not contain the header.
		 *
		 * @param name  the HTTP header name
		 * @param value the HTTP header value
		 */
		public void AddHttpHeader(string name, string value)
		{
			// TryAddOrUpdate and TryRemove come from an extension class; headers take effect on
			// the next LoadUrl.
			_mHttpHeaders.TryAddOrUpdate(name, value);
		}

		/**
		 * Remove an already set custom HTTP header.
		 *
		 * @param name the HTTP header name
		 */
		public void RemoveHttpHeader(string name)
		{
			_mHttpHeaders.TryRemove(name);
		}

		/**
		 * Handle left swipe and backwards action on a device
		 * Returns true when there is no back history anymore
		 */
		public bool OnBackPressed()
		{
			// Returns false after navigating back and true when there is no history, so the host
			// then handles Back itself.
			if (CanGoBack())
			{
				GoBack();
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Both flags are set together and only on API 16+; on older versions the call changes
		/// nothing.
		/// </summary>
		protected static void SetAllowAccessFromFileUrls(WebSettings webSettings, bool allowed)
		{
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.JellyBean) >= 0)
			{
				webSettings.AllowFileAccessFromFileURLs = allowed;
				webSettings.AllowUniversalAccessFromFileURLs = allowed;
			}
		}


		/**
		 * Enable or disable cookies
		 *
		 * @param enabled true or false
		 */
		public void SetCookiesEnabled(bool enabled)
		{
			CookieManager.Instance.SetAcceptCookie(enabled);
		}

		/**
		 * Enable or disable third-party cookies
		 *
		 * @param enabled true or false
		 */
		public void SetThirdPartyCookiesEnabled(bool enabled)
		{
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Lollipop) >= 0)
			{
				CookieManager.Instance.SetAcceptThirdPartyCookies(this, enabled);
			}
		}

		/**
		 * Enable mixed content (HTTP and HTTPS) in WebView? Please note that setting
		 * this to "false" is experimental and has not been tested yet.
		 *
		 * @param allowed true or false
		 */
		public void SetMixedContentAllowed(bool allowed)
		{
			SetMixedContentAllowed(Settings, allowed);
		}

		protected void SetMixedContentAllowed(WebSettings webSettings, bool allowed)
		{
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Lollipop) >= 0)
			{
				// Below API 21 the mode is left at the platform default.
				webSettings.MixedContentMode = allowed ? MixedContentHandling.AlwaysAllow : MixedContentHandling.NeverAllow;
			}
		}

		/**
		 * Switch between desktop and mobile mode.
		 * Please note that if you want this setting to persist you have to call this method
		 * on every new WebView you use in your app.
		 *
		 * @param enabled true for desktop mode, false for mobile mode
		 */
		public void SetDesktopMode(bool enabled)
		{
			// Desktop mode swaps the literal tokens "Mobile" and "Android" in the user agent for
			// their reversed spellings, and mobile mode swaps them back. The view-port and zoom
			// settings follow the same flag.
			var newUserAgent = enabled ? Settings.UserAgentString.Replace("Mobile", "eliboM").Replace("Android", "diordnA") : Settings.UserAgentString.Replace("eliboM", "Mobile").Replace("diordnA", "Android");
			Settings.UserAgentString = newUserAgent;
			Settings.UseWideViewPort = enabled;
			Settings.LoadWithOverviewMode = enabled;
			Settings.SetSupportZoom(enabled);
			Settings.BuiltInZoomControls = enabled;
		}

		/// <summary>
		/// When persistent headers exist and none were passed, the persistent dictionary itself is
		/// sent. Otherwise its entries are written into the caller's dictionary, overriding any
		/// same-named keys, so the caller sees the change.
		/// </summary>
		public override void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
		{
			// Add persistent custom HTTP headers
			if (_mHttpHeaders.Any())
			{
				if (additionalHttpHeaders == null)
				{
					additionalHttpHeaders = _mHttpHeaders;
				}
				else
				{
					// Merge the persistent headers into the given ones
					_mHttpHeaders.ToList().ForEach(x => additionalHttpHeaders[x.Key] = x.Value);
				}
			}

			// Pass to super
			base.LoadUrl(url, additionalHttpHeaders);
		}

		/// <summary>
		/// Every single-argument load, including Reload, goes through here, so persistent headers
		/// reach every top-level request.
		/// </summary>
		public override void LoadUrl(string url)
		{
			// Add persistent custom HTTP headers
			if (_mHttpHeaders.Any())
			{
				base.LoadUrl(url, _mHttpHeaders);
			}
			else
			{
				base.LoadUrl(url);
			}
		}

		/**
		 * Load a url with an optional random get parameter in order to prevent caching
		 *
		 * @param url          the URL to be loaded
		 * @param preventCache true to prevent future caching
		 */
		public void LoadUrl(string url, bool preventCaching)
		{
			// Add random GET parameter
			if (preventCaching)
			{
				url = MakeUrlUnique(url);
			}

			LoadUrl(url);
		}

		public void LoadUrl(string url, bool preventCaching, Dictionary<string, string> additionalHttpHeaders)
		{
			// Add random GET parameter
			if (preventCaching)
			{
				url = MakeUrlUnique(url);
			}

			LoadUrl(url, additionalHttpHeaders);
		}

		public override void Reload()
		{
			// Drops the fragment and loads again through LoadUrl, so persistent headers are
			// resent; a null Url passes null on.
			var currentUrl = Url?.Split('#').FirstOrDefault();
			LoadUrl(currentUrl);
		}

		protected static string MakeUrlUnique(string url)
		{
			var builder = new Java.Lang.StringBuilder();
			builder.Append(url);

			if (url.Contains("?"))
			{
				builder.Append("&");
			}
			else
			{
				if (url.LastIndexOf("/") <= 7)
				{
					builder.Append("/");
				}

				builder.Append("?");
			}

			// The millisecond value serves as the parameter name, so two calls in the same
			// millisecond give the same URL.
			builder.Append(DateExtensions.GetCurrentMilli());
			builder.Append("=");
			builder.Append(1);


			return builder.ToString();
		}

		public void SetLastError()
		{
			// Stamps the current time; HasError stays true for 500 ms after it, so an error at
			// 1000 reads true until 1500.
			_mLastError = DateExtensions.GetCurrentMilli();
		}


		public bool HasError()
		{
			return _mLastError + 500L >= DateExtensions.GetCurrentMilli();
		}

		/// <summary>
		/// Any still-pending callbacks receive null before they are replaced, which ends an earlier
		/// unanswered file request. acceptTypes must not be null, since Any is called on it
		/// straight away.
		/// </summary>
		public void OpenFileInput(IValueCallback fileUploadCallbackFirst, IValueCallback fileUploadCallbackSecond, bool allowMultiple, IEnumerable<string> acceptTypes)
		{
			_mFileUploadIntent = null;
			_mCapturedImageFile = null;
			_mCapturedVideoFile = null;

			// An empty list, or one holding only blank entries, is treated as accept-all.
			if (!acceptTypes.Any() || acceptTypes.All(x => string.IsNullOrWhiteSpace(x)))
			{
				acceptTypes = new List<string>() { "*/*" };
			}

			if (_mFileUploadCallbackFirst != null)
			{
				_mFileUploadCallbackFirst.OnReceiveValue(null);
			}
			_mFileUploadCallbackFirst = fileUploadCallbackFirst;

			if (_mFileUploadCallbackSecond != null)
			{
				_mFileUploadCallbackSecond.OnReceiveValue(null);
			}
			_mFileUploadCallbackSecond = fileUploadCallbackSecond;

			if (_mActivity?.TryGetTarget(out Activity a) == true)
			{
				//
				// Get content types
				//

				var extraIntents = new List<Intent>();
				var canCaptureMedia = false;

				// Image captures
				if (acceptTypes.Any(x => x.StartsWith("*")) ||
					acceptTypes.Any(x => x.StartsWith("image/")) ||
					acceptTypes.Any(x => _uploadImageFileTypes.Contains(x)))
				{
					// Capture options are added only when some installed app resolves the action,
					// and canCaptureMedia records that at least one did.
					Intent imageCaptureIntent = new Intent(MediaStore.ActionImageCapture);

					if (imageCaptureIntent.ResolveActivity(a.PackageManager) != null)
					{
						canCaptureMedia = true;
						extraIntents.Add(imageCaptureIntent);
					}
				}

				// Video captures
				if (acceptTypes.Any(x => x.StartsWith("*")) ||
					acceptTypes.Any(x => x.StartsWith("video/")) ||
					acceptTypes.Any(x => _uploadVideoFileTypes.Contains(x)))
				{
					Intent videoCaptureIntent = new Intent(MediaStore.ActionVideoCapture);

					if (videoCaptureIntent.ResolveActivity(a.PackageManager) != null)
					{
						canCaptureMedia = true;
						extraIntents.Add(videoCaptureIntent);
					}
				}

				//
				// Build file intent
				//

				Intent fileIntent = new Intent(Intent.ActionGetContent);
				fileIntent.AddCategory(Intent.CategoryOpenable);

				// Multi-select is requested only on API 18+; older pickers return a single item.
				if (allowMultiple == true)
				{
					if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.JellyBeanMr2) >= 0)
					{
						fileIntent.PutExtra(Intent.ExtraAllowMultiple, true);
					}
				}

				var acceptType = "*/*";
				if (acceptTypes.Count() == 1)
				{
					acceptType = acceptTypes.FirstOrDefault();
				}
				else
				{
					fileIntent.PutExtra(Intent.ExtraMimeTypes, acceptTypes.ToArray());
				}

				fileIntent.SetType(acceptType);

				//
				// Start intent chooser
				//

				if (canCaptureMedia == true)
				{
					// The chooser is stored in _mFileUploadIntent so the permission flow and
					// OpenFileInputWithCamera can use it later.
					Intent chooserIntent = new Intent(Intent.ActionChooser);
					chooserIntent.PutExtra(Intent.ExtraIntent, fileIntent);
					chooserIntent.PutExtra(Intent.ExtraTitle, FILES_CHOOSER_TITLE);
					chooserIntent.PutExtra(Intent.ExtraInitialIntents, extraIntents.ToArray());

					_mFileUploadIntent = chooserIntent;

					// Below API 29 storage write permission is required along with the camera;
					// from API 29 the camera permission alone is enough.
					if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Q) < 0)
					{
						if (a.HasPermissions(Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage))
						{
							OpenFileInputWithCamera();
						}
						else
						{
							a.AskForPermissions(new[] { Manifest.Permission.Camera, Manifest.Permission.WriteExternalStorage }, REQUEST_PERMISSION_CAMERA_FILEPICKER);
						}
					}
					else
					{
						if (a.HasPermissions(Manifest.Permission.Camera))
						{
							OpenFileInputWithCamera();
						}
						else
						{
							a.AskForPermissions(new[] { Manifest.Permission.Camera }, REQUEST_PERMISSION_CAMERA_FILEPICKER);
						}
					}
				}
				else
				{
					// Without any capture app, the picker starts directly and needs no permission.
					a.StartActivityForResult(Intent.CreateChooser(fileIntent, FILES_CHOOSER_TITLE), _mRequestCodeFilePicker);
				}
			}
		}

		/// <summary>
		/// Requires OpenFileInput to have stored the chooser, and does nothing when it is missing
		/// or the activity is gone.
		/// </summary>
		private void OpenFileInputWithCamera()
		{
			if (_mActivity.TryGetTarget(out Activity a) == true && _mFileUploadIntent != null)
			{
				// Inject additional intents at the top of the chooser
				var extraIntents = _mFileUploadIntent.Extras.GetParcelableArray(Intent.ExtraInitialIntents);
				// The generic capture intents are replaced by per-app copies that point at fresh
				// temp files; actions other than image or video capture are dropped.
				if (extraIntents != null && extraIntents.Any())
				{
					var newIntents = new List<Intent>();

					foreach (var extraIntentParcelable in extraIntents)
					{
						var extraIntent = (Intent)extraIntentParcelable;
						switch (extraIntent.Action)
						{
							case MediaStore.ActionImageCapture:
								newIntents.AddRange(CreateImageCapture(a, extraIntent));
								break;
							case MediaStore.ActionVideoCapture:
								newIntents.AddRange(CreateVideoCapture(a, extraIntent));
								break;
						}
					}

					// Replacing the extra also sets the capture file fields through the helpers,
					// and OnActivityResult later checks those files.
					_mFileUploadIntent.PutExtra(Intent.ExtraInitialIntents, newIntents.ToArray());
				}

				a.StartActivityForResult(_mFileUploadIntent, _mRequestCodeFilePicker);
			}
		}

		/// <summary>
		/// Creates one temp file in the app's external files directory, set for deletion on exit,
		/// and assigns it through the ref. It then returns one intent per app that resolves the
		/// action, each pointed at the same FileProvider Uri. On an exception it returns whatever
		/// intents were built before it.
		/// </summary>
		private IEnumerable<Intent> CreateFileCaptures(Activity a, Intent i, string filePrefix, string fileSuffix, ref File fileReference)
		{
			var results = new List<Intent>();

			try
			{
				// Capture one file
				var timeStamp = new SimpleDateFormat("yyyyMMdd_HHmmss").Format(new Date());
				// The file name is prefix, timestamp and a trailing underscore; CreateTempFile
				// then adds its own unique part and the suffix.
				var fileName = filePrefix + "_" + timeStamp + "_";

				File storageDir = a.GetExternalFilesDir(null);
				fileReference = File.CreateTempFile(fileName, fileSuffix, storageDir);
				fileReference.DeleteOnExit();

				Uri p = AndroidX.Core.Content.FileProvider.GetUriForFile(a, FILEPROVIDER_AUTHORITY, fileReference);
				// Every resolving activity gets an explicit copy so the Uri grant flags apply to
				// that package.
				var resolveInfos = a.PackageManager.QueryIntentActivities(i, 0);
				foreach (var resolveInfo in resolveInfos)
				{
					Intent capture = new Intent(i);
					capture.SetComponent(new ComponentName(resolveInfo.ActivityInfo.PackageName, resolveInfo.ActivityInfo.Name));
					capture.SetPackage(resolveInfo.ActivityInfo.PackageName);
					capture.PutExtra(MediaStore.ExtraOutput, p);
					// SetFlags replaces any flags copied from the source intent, and AddFlags then
					// adds the read grant.
					capture.SetFlags(ActivityFlags.GrantWriteUriPermission);
					capture.AddFlags(ActivityFlags.GrantReadUriPermission);
					results.Add(capture);
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}

			return results;
		}

		private IEnumerable<Intent> CreateImageCapture(Activity a, Intent i)
		{
			var results = new List<Intent>();

			try
			{
				// The ref argument stores the new temp file in _mCapturedImageFile.
				results.AddRange(CreateFileCaptures(a, i, "JPEG", ".jpg", ref _mCapturedImageFile));
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}

			return results;
		}

		private IEnumerable<Intent> CreateVideoCapture(Activity a, Intent i)
		{
			var results = new List<Intent>();

			try
			{
				// Every video capture copy also gets an ExtraVideoQuality extra.
				results.AddRange(CreateFileCaptures(a, i, "MP4", ".mp4", ref _mCapturedVideoFile));

				foreach (var capture in results)
				{
					capture.PutExtra(MediaStore.ExtraVideoQuality, 1);
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}

			return results;
		}

		private bool HasCapturedMedia()
		{
			// True when either capture file exists in memory and HasData reports true for it.
			return _mCapturedImageFile?.HasData() == true || _mCapturedVideoFile?.HasData() == true;
		}

		private string GetCapturedMediaPath()
		{
			// The image takes priority over the video; the "file:" prefix turns the absolute path
			// into a Uri string.
			if (_mCapturedImageFile?.HasData() == true)
			{
				return "file:" + _mCapturedImageFile.AbsolutePath;
			}
			else if (_mCapturedVideoFile?.HasData() == true)
			{
				return "file:" + _mCapturedVideoFile.AbsolutePath;
			}

			return null;
		}

		public static bool IsFileUploadAvailable()
		{
			return IsFileUploadAvailable(false);
		}

		/// <summary>
		/// Only on API 19 can the answer be false: it is true there only for releases 4.4.3 or
		/// 4.4.4 and only when the correct MIME type is not needed. Every other API level returns
		/// true.
		/// </summary>
		public static bool IsFileUploadAvailable(bool needsCorrectMimeType)
		{
			// Android 4.4
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Kitkat) == 0)
			{
				var androidOSVersionString = string.IsNullOrWhiteSpace(Build.VERSION.Release) ? "" : Build.VERSION.Release;
				return needsCorrectMimeType == false && (androidOSVersionString.StartsWith("4.4.3") || androidOSVersionString.StartsWith("4.4.4"));
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Returns true once the download is queued or a permission prompt is shown, and false when
		/// DownloadManager rejected it and its settings page was opened. Up to API 28 the storage
		/// permission is checked first, and that check is skipped when no activity is reachable.
		/// </summary>
		public async Task<bool> HandleDownloadAsync(Context context, string fromUrl, string toFilename)
		{
			long downloadId = 0;
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Gingerbread) < 0)
			{
				throw new AndroidRuntimeException("Method requires API level 9 or above");
			}

			// The arguments are parked for OnRequestPermissionsResult, which calls this method
			// again once the user has answered.
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.P) <= 0)
			{
				if (_mActivity?.TryGetTarget(out Activity a) == true && a.HasPermissions(Manifest.Permission.WriteExternalStorage) == false)
				{
					// Permission not yet granted: store download information and ask for permission
					_mFileDownloadContext = context;
					_mFileDownloadFromUrl = fromUrl;
					_mFileDownloadToFilename = toFilename;

					a.AskForPermission(Manifest.Permission.WriteExternalStorage, REQUEST_PERMISSIONS_WRITE_FILEDOWNLOAD);

					return true;
				}
			}

			// The file name is used both as the notification title and as the name under the
			// public Downloads folder.
			DownloadManager.Request request = new DownloadManager.Request(Uri.Parse(fromUrl));
			request.SetTitle(toFilename);
			try
			{
				// Copies the WebView cookies for the URL so the download request carries the page
				// session.
				string cookie = CookieManager.Instance.GetCookie(fromUrl);
				if (!string.IsNullOrWhiteSpace(cookie))
				{
					request.AddRequestHeader("Cookie", cookie);
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}

			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Honeycomb) >= 0)
			{
				request.AllowScanningByMediaScanner();
				request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
			}

			request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, toFilename);

			DownloadManager dm = (DownloadManager)context.GetSystemService(Context.DownloadService);
			try
			{
				try
				{
					downloadId = dm.Enqueue(request);
				}
				catch (Java.Lang.SecurityException)
				{
					// When enqueueing throws SecurityException, a retry follows with plain
					// visibility instead of notify-on-completion.
					if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Honeycomb) >= 0)
					{
						request.SetNotificationVisibility(DownloadVisibility.Visible);
					}

					// Retry the download with a plain notification
					downloadId = dm.Enqueue(request);
				}

				// The file name and download id are saved in SecureStorage under fixed keys,
				// overwriting any earlier download's entries.
				await SecureStorage.SetAsync("fileName", toFilename);
				await SecureStorage.SetAsync("downloadId", downloadId.ToString());
			}
			catch (Java.Lang.IllegalArgumentException)
			{
				//if download manager app is disabled on device, then open settings to let user enable it
				OpenAppSettings(context, PACKAGE_NAME_DOWNLOAD_MANAGER);

				// An IllegalArgumentException from Enqueue or the retry leads here.
				return false;
			}

			return true;
		}

		/// <summary>
		/// Opens the system details page for the given package as a new task and returns false if
		/// starting it throws.
		/// </summary>
		private static bool OpenAppSettings(Context context, string packageName)
		{
			if (Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Gingerbread) < 0)
			{
				throw new AndroidRuntimeException("Method requires API level 9 or above");
			}

			try
			{
				Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
				intent.SetData(Uri.Parse("package:" + packageName));
				intent.SetFlags(ActivityFlags.NewTask);
				context.StartActivity(intent);

				return true;
			}
			catch
			{
				//did not work, so return false
				return false;
			}
		}

		/// <summary>
		/// Grants at once when fine location is already held or no activity is attached; otherwise
		/// parks the request, which a later prompt then replaces.
		/// </summary>
		public void RequestGeolocation(string origin, GeolocationPermissions.ICallback callback)
		{
			if (_mActivity?.TryGetTarget(out Activity a) == true)
			{
				if (a.HasPermissions(Manifest.Permission.AccessFineLocation))
				{
					GeolocationCallback(origin, callback);
				}
				else
				{
					_mGeolocationCallback = callback;
					_mGeolocationOrigin = origin;

					a.AskForPermission(Manifest.Permission.AccessFineLocation, REQUEST_PERMISSION_GEOLOCATION);
				}
			}
			else
			{
				GeolocationCallback(origin, callback);
			}
		}

		/// <summary>
		/// Allows the origin without retaining the decision, so each new page request asks again.
		/// </summary>
		public void GeolocationCallback(string origin, GeolocationPermissions.ICallback callback)
		{
			if (callback != null)
			{
				callback.Invoke(origin, true, false);
			}
		}

		/// <summary>
		/// Relays the chrome client's event with the original sender.
		/// </summary>
		private void OnEnterFullscreenRequested(object sender, EnterFullScreenRequestedEventArgs eventArgs)
		{
			EnterFullscreenRequested?.Invoke(sender, eventArgs);
		}

		private void OnExitFullscreenRequested(object sender, EventArgs eventArgs)
		{
			ExitFullscreenRequested?.Invoke(sender, eventArgs);
		}

		/// <summary>
		/// Callbacks the host sets through SetListener for page, error, download and navigation
		/// events.
		/// </summary>
		public interface IListener
		{
			void OnPageStarted(string url, Bitmap favicon);

			void OnPageFinished(string url);

			void OnPageError(AdvancedWebViewClient.AdvancedWebViewClientErrorType errorType, int errorCode, string description, string failingUrl, object errorObject);

			void OnDownloadRequested(string url, string suggestedFilename, string mimeType, long contentLength, string contentDisposition, string userAgent);

			bool ShouldOverrideUrlLoading(string currentUrl, IWebResourceRequest request);
		}

		//
		// Browsers
		//

		public static class Browsers
		{
			/// <summary>
			/// Process-wide cache of the first match; only a found package is cached, so with none
			/// installed each call scans again.
			/// </summary>
			private static string _mAlternativePackage;

			public static bool HasAlternative(Context context)
			{
				return !string.IsNullOrWhiteSpace(GetAlternative(context));
			}

			/// <summary>
			/// Returns the first installed, enabled package from the list in the order the package
			/// manager reports them, not the order of ALTERNATIVE_BROWSERS.
			/// </summary>
			public static string GetAlternative(Context context)
			{
				if (!string.IsNullOrWhiteSpace(_mAlternativePackage))
				{
					return _mAlternativePackage;
				}

				// Installed applications are listed with metadata, and each is checked against
				// ALTERNATIVE_BROWSERS.
				var applications = context.PackageManager.GetInstalledApplications(PackageInfoFlags.MetaData).ToList();
				foreach (var application in applications)
				{
					if (application.Enabled == true && ALTERNATIVE_BROWSERS.Contains(application.PackageName))
					{
						_mAlternativePackage = application.PackageName;

						return application.PackageName;
					}
				}

				return null;
			}

			public static void OpenUrl(Activity activity, string url)
			{
				OpenUrl(activity, url, false);
			}

			/// <summary>
			/// Passing true sets both transition animations to 0, so the switch happens without
			/// animation.
			/// </summary>
			public static void OpenUrl(Activity activity, string url, bool withoutTransition)
			{
				var intent = new Intent(Intent.ActionView, Uri.Parse(url));
				// With no alternative found the package is set to null, which leaves the intent
				// unrestricted so the system picks the handler.
				intent.SetPackage(GetAlternative(activity));
				intent.AddFlags(ActivityFlags.NewTask);

				activity.StartActivity(intent);

				if (withoutTransition == true)
				{
					activity.OverridePendingTransition(0, 0);
				}
			}
		}
	}
}
