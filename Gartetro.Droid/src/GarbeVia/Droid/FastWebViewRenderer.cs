/*
 * Shows the shared FastWebView element as a native AdvancedWebView on Android and acts as that
 * view's listener for page start, finish, error, download and URL-override callbacks. InitWebView
 * creates the native view once, registers it with the main activity and subscribes to the app-wide
 * ready and reload events. OnElementChanged then moves element and app event handlers from the old
 * element to the new one, installs the JavaScript bridge and the user-agent suffix, and loads the
 * startup URI. Page callbacks drive the element's loading flag, error text and loaded or unloaded
 * content. The loaded state is applied after a delay, and a newer load or unload cancels it.
 * Dispose detaches the handlers and destroys the native view.
 */
using Gartetro.Droid.Core;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Webkit;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using Gartetro;
using Gartetro.Droid;
using Gartetro.Handler;
using Gartetro.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Uri = System.Uri;
using Environment = Android.OS.Environment;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using GarbeVia;
using Android.Views;
using Android.Runtime;
using System.ComponentModel;
using ApplicationEvents = Gartetro.Core.ApplicationEvents;

[assembly: Xamarin.Forms.ExportRenderer(typeof(GarbeVia.FastWebView), typeof(GarbeVia.Droid.FastWebViewRenderer))]

namespace GarbeVia.Droid
{
	public class FastWebViewRenderer : 
		ViewRenderer<GarbeVia.FastWebView, AdvancedWebView>, AdvancedWebView.IListener
	{
		#region Renderer code

		/// <summary>
		/// Holds the same instance as Control once SetNativeControl has run; Dispose sets it to
		/// null after destroying the view.
		/// </summary>
		AdvancedWebView nativeWebView;
		/// <summary>
		/// Bridge object exposed to page scripts under JavascriptInterface.JsInterfaceName; a new
		/// one is created each time an element is attached.
		/// </summary>
		private JavascriptInterface _jsInterface;
		/// <summary>
		/// Token of the latest SetContentLoaded call. A delayed completion applies only if its
		/// token still matches, and SetContentAsUnloaded sets it to null to cancel pending ones.
		/// </summary>
		private string previousLoadID;
		/// <summary>
		/// Counts automatic reloads after errors on the current URL. General and HTTP errors share
		/// it, and it is reset to 0 once an error is shown.
		/// </summary>
		private int _errorRetryCount;
		
		/// <summary>
		/// Creates the native view only while Control is still null; later calls reuse Control.
		/// Context must be a GartetroMainActivity, or the cast throws.
		/// </summary>
		void InitWebView()
		{
			if (Control == null)
            {
	            GartetroMainActivity gartetroMainActivity = (GartetroMainActivity) Context;
				nativeWebView = new AdvancedWebView(Context);
				gartetroMainActivity.RegisterWebView(nativeWebView);
				nativeWebView.SetListener(this);
				
				nativeWebView.SetLayerType(LayerType.Hardware, null);
				
                Element.GetNativeControl = () =>
                {
	                return nativeWebView;
                };

                // Read before SaveLastAppVersion overwrites it below, so the comparison sees the
                // version stored by the previous run.
                var lastVersion = AppHandler.GetLastAppVersion();
                
                // Clear webview cache if the previous version is not the same as the new version
                // Prevent troubles releasing versions of wrappers
                try
                {
	                if (lastVersion != AppUtility.AppInfo.AppVersion)
					{
						nativeWebView.ClearCache(true);
			   
					}
                }
                catch(Exception e)
                {
	                // Ignore, webview not loaded
	                Crashes.TrackError(e);
                }
               
                SetNativeControl(nativeWebView);
                AppHandler.SaveLastAppVersion(AppUtility.AppInfo.AppVersion);
            }
			else
			{
				nativeWebView = Control;
			}

			var appEvents = GartetroApplication.Current.ApplicationEvents;
			// Removed first, so an element change does not add a second handler; Dispose removes them.
			appEvents.OnAppReady -= OnAppReady;
			appEvents.OnReloadWebView -= OnReloadWebView;
			appEvents.OnAppReady +=  OnAppReady;
			appEvents.OnReloadWebView += OnReloadWebView;
		}
		
		public FastWebViewRenderer(Context context) : base(context)
		{
		}
		/// <summary>
		/// InitWebView runs first so that Control and nativeWebView exist before the old-element
		/// cleanup and the new-element setup use them.
		/// </summary>
		protected override void OnElementChanged(ElementChangedEventArgs<FastWebView> e)
		{
			base.OnElementChanged(e);

			var appEvents = GartetroApplication.Current.ApplicationEvents;
			InitWebView();
			
			if (e.OldElement != null)
			{
				// This cleanup mirrors the subscriptions made for a new element below, so
				// re-attaching does not leave duplicate handlers.
				Control.RemoveJavascriptInterface(JavascriptInterface.JsInterfaceName);
				// Remove the user-agent function
				nativeWebView.Settings.UserAgentString = null;

				var view = e.OldElement;
				view.ReloadRequested -= OnReloadRequested;
				view.BackNavigationChecking -= OnBackNavigationChecking;
				view.BackNavigationRequested -= OnBackNavigationRequested;
				view.ContentIsLoaded -= OnContentIsLoaded;
				appEvents.OnAppOpenedFromUrl -= OnAppOpenedFromUrl;
				appEvents.OnAppResume -= OnAppResume;
				appEvents.OnAppPause -= OnAppPause;
				nativeWebView.EnterFullscreenRequested -= OnEnterFullscreenRequested;
				nativeWebView.ExitFullscreenRequested -= OnExitFullscreenRequested;
			}

			if (e.NewElement != null)
			{
				var view = e.NewElement;
				_jsInterface = new JavascriptInterface(nativeWebView);
				Control.AddJavascriptInterface(_jsInterface, JavascriptInterface.JsInterfaceName);
				// Add a custom user-agent to the webview to identify your app
				// This allows your website to interpret whether-or-not its loaded by your application
				nativeWebView.Settings.UserAgentString =  nativeWebView.Settings.UserAgentString + " " +
				                                          AppUtility.PartialUserAgent;
				view.ReloadRequested += OnReloadRequested;
				view.BackNavigationChecking += OnBackNavigationChecking;
				view.BackNavigationRequested +=OnBackNavigationRequested;
				view.ContentIsLoaded += OnContentIsLoaded;

				appEvents.OnAppOpenedFromUrl += OnAppOpenedFromUrl;
				appEvents.OnAppPause += OnAppPause;
				appEvents.OnAppResume += OnAppResume;

				nativeWebView.EnterFullscreenRequested += OnEnterFullscreenRequested;
				nativeWebView.ExitFullscreenRequested += OnExitFullscreenRequested;


				// The startup URI is loaded on attach only when it equals the element's own Uri
				// according to IsUriEqual; otherwise nothing is loaded here.
				Uri uri = appEvents.GetStartupUri(view.Uri);
				if (uri != null)
				{
					string stringUri = uri.ToString();
				
					bool isStartupUri = WebViewNavigationUtility.IsUriEqual(uri, view.Uri);

					if (isStartupUri)
					{
						// Makes the view fill its parent before the first load.
						nativeWebView.LayoutParameters = new Android.Widget.RelativeLayout.LayoutParams(
							ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
						nativeWebView.LoadUrl(stringUri);
					}
				}
			}
		}
		
		/// <summary>
		/// Uri takes priority over Html, so when both are set only the Uri loads. When Uri is null,
		/// Html.Length is read directly, so Html must be non-null; an empty string loads nothing.
		/// </summary>
		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			var view = sender as FastWebView;

			if (e.PropertyName == nameof(FastWebView.Html) ||
			    e.PropertyName == nameof(FastWebView.Uri))
			{
				if (view.Uri != null)
				{
					LoadUri(view.Uri); // top priority
				}
				else if (view.Html.Length > 0)
				{
					LoadHtml(view.Html, null);
				}
			}
		}
		
		protected void OnReloadRequested(object sender, EventArgs args)
		{
			ReloadPage();
		}
		
		/// <summary>
		/// Decides from the native back-history state and the previous page URL; without a native
		/// control, back navigation is refused.
		/// </summary>
		protected void OnBackNavigationChecking (object sender, NavigationCheckingEventArgs args)
		{
			if (Control != null)
			{
          		args.NavigationAllowed = WebViewNavigationUtility.BackNavigationAllowed(Control.CanGoBack(), Control.Url, GetPreviousPage());
			}
          	else
          	{
          		args.NavigationAllowed = false;
			}
        }
		
        /// <summary>
        /// Posted to the main thread because Android WebView methods must run on the UI thread; the
        /// same applies to the load helpers below.
        /// </summary>
        protected void OnBackNavigationRequested(object sender, EventArgs args)
        {
	        Device.BeginInvokeOnMainThread(() => { Control.GoBack(); });
        }
        
        protected void OnAppOpenedFromUrl(object sender, Uri uri)
        {
	        Device.BeginInvokeOnMainThread(() => { Control.LoadUrl(uri.AbsoluteUri); });
        }

        /// <summary>
        /// Only development app configurations treat this element signal as the app being ready.
        /// </summary>
        protected void OnContentIsLoaded(object sender, EventArgs args)
		{
			if (GartetroApplication.Current.ConfigurationInfo.IsDevelopmentApp)
			{
				GartetroApplication.Current.ApplicationEvents.AppIsReady();
			}
		}
        
		
		private void LoadHtml(string html, string baseUrl)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Control.LoadHtml(html, baseUrl);
			});
		}

		private void LoadUri(Uri uri)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Control.LoadUrl(uri.ToString());
			});
		}

		/// <summary>
		/// StopLoading cancels any load in progress before Reload starts again; the error retries
		/// below also use this.
		/// </summary>
		private void ReloadPage()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				Control.StopLoading();
				Control.Reload();
			});
		}
		
		/// <summary>
		/// Returns the URL one step back in the native history. Example: history [A, B, C] at index
		/// 2 returns B. It returns null at index 0, for a blank URL, or when reading the history
		/// throws, in which case the exception is reported.
		/// </summary>
		private string GetPreviousPage()
		{
			try
			{
				WebBackForwardList history = Control.CopyBackForwardList();
				int index = history.CurrentIndex;
				
				if (index > 0)
				{
					WebHistoryItem item = history.GetItemAtIndex(index - 1);
				
					string url = item.Url;
				
					if (!string.IsNullOrWhiteSpace(url))
					{
						return url;
					}
				}
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}

			return null;
		}

		/// <summary>
		/// The native view is converted to a Xamarin.Forms view and passed as the command
		/// parameter, although CanExecute is checked with null.
		/// </summary>
		private void OnEnterFullscreenRequested(object sender, EnterFullScreenRequestedEventArgs eventArgs)
		{
			if (Element.EnterFullScreenCommand != null && Element.EnterFullScreenCommand.CanExecute(null))
			{
				Element.EnterFullScreenCommand.Execute(eventArgs.View.ToView());
			}
		}
		
		private void OnExitFullscreenRequested(object sender, EventArgs eventArgs)
		{
			if (Element.ExitFullScreenCommand != null && Element.ExitFullScreenCommand.CanExecute(null))
			{
				Element.ExitFullScreenCommand.Execute(null);
			}
		}


		/// <summary>
		///     Native webview events
		/// </summary>
		public void OnPageStarted(string url, Bitmap favicon)
		{
			// PreviousUri is read before OnPageRequested is told about the new page, so the
			// navigation checks below compare against the value from before this navigation.
			Uri uri = HttpUtility.GetUri(url);

			Uri previousUri = ApplicationNavigation.Instance.PreviousUri;
			
			ApplicationNavigation.Instance.OnPageRequested(uri, false);

			bool isNavigationToApp = WebViewNavigationUtility.IsNavigationToApp(previousUri, uri);

			bool isNavigationAwayFromApp = WebViewNavigationUtility.IsNavigationAwayFromApp(previousUri, uri);

			bool isAppRootNavigation = WebViewNavigationUtility.IsAppRootNavigation(uri);

			bool isMediaDomain = WebViewNavigationUtility.IsGartetroMediaDomain(uri);
			
			// Every page start clears any shown error and turns the loading indicator on.
			SetError(null);
			SetLoading(true);

			// Content is marked unloaded, without a reload, when entering the app, leaving it for
			// a non-media domain, or reaching the app root. This also cancels a pending delayed
			// loaded state; other navigations keep the current content state.
			if (isNavigationToApp || (isNavigationAwayFromApp && !isMediaDomain) || isAppRootNavigation)
			{
				SetContentAsUnloaded(false);
			}
		}

		/// <summary>
		/// Sets the loaded state only for pages outside the Gartetro app domain that have no error;
		/// app-domain pages are left to OnAppReady. A logout page waits 3000 ms instead of 500 ms.
		/// </summary>
		public void OnPageFinished(string url)
		{
			ApplicationNavigation.Instance.OnPageLoaded(url);

			bool isGartetroDomain = WebViewNavigationUtility.IsGartetroAppDomain(url);

			bool errorSet = IsErrorSet();
			
			if (!errorSet && !isGartetroDomain)
			{
				bool isLogoutPage = WebViewNavigationUtility.IsLogoutPage(url);
				int delay = isLogoutPage ? 1000 * 3 : 500;
			
				SetContentLoaded(delay);
			}
		}

		/// <summary>
		/// General and HTTP errors on the page currently shown trigger silent reloads. Example:
		/// with the counter at 0, 1 and 2, each error reloads and increments it; at 3 the error is
		/// shown and the counter goes back to 0.
		/// </summary>
		public void OnPageError(AdvancedWebViewClient.AdvancedWebViewClientErrorType errorType, int errorCode, string description, string failingUrl, object errorObject)
		{
			switch (errorType)
			{
				case AdvancedWebViewClient.AdvancedWebViewClientErrorType.GeneralError:
				{
					// An exact string match; a general error on any other URL is reported but not
					// retried.
					bool errorOnCurrentUrl = failingUrl == nativeWebView.Url;

					// A cache miss is neither reported nor retried.
					bool errorCacheMiss = description.Equals("net::ERR_CACHE_MISS",
						StringComparison.OrdinalIgnoreCase);

					if (!errorCacheMiss)
					{
						TrackErrorOnPageError(errorType, errorCode, description, failingUrl, errorObject);

						if (errorOnCurrentUrl)
						{
							if (_errorRetryCount >= 3)
							{
								_errorRetryCount = 0;
								SetError(description, failingUrl);
								return;
							}

							_errorRetryCount++;
							ReloadPage();
							return;
						}
					}

					break;
				}
				case AdvancedWebViewClient.AdvancedWebViewClientErrorType.HttpError:
				{
					// HTTP errors on other URLs, such as sub-resources, are neither reported nor
					// retried.
					bool errorOnCurrentUrl = failingUrl == nativeWebView.Url;
						
					if (errorOnCurrentUrl)
					{
						TrackErrorOnPageError(errorType, errorCode, description, failingUrl, errorObject);

						if (_errorRetryCount >= 3)
						{
							_errorRetryCount = 0;
							SetError(description, failingUrl, errorCode);
							return;
						}

						_errorRetryCount++;
						ReloadPage();
						return;
					}
					break;
				}
				// SSL errors are shown at once with no retry. errorObject is then cast to SslError
				// to add certificate details, and any failure in that step is reported as well.
				case AdvancedWebViewClient.AdvancedWebViewClientErrorType.SSLError:
				{
					SetError("Something went wrong: a network security error occurred", failingUrl);
					TrackErrorOnPageError(errorType, errorCode, description, failingUrl, errorObject);

					try
					{
						var errorSsl = (Android.Net.Http.SslError) errorObject;

						var sslErrorInfo = $"(Url:{failingUrl})";
							
						if (errorSsl.Certificate != null)
					    {
						    sslErrorInfo =
							    $",(IssuedBy:{errorSsl.Certificate.IssuedBy}),(IssuedTo:{errorSsl.Certificate.IssuedTo}),(ValidBefore:{errorSsl.Certificate?.ValidNotBeforeDate}),(ValidAfter:{errorSsl.Certificate?.ValidNotAfterDate})";
					    }
							
					    Crashes.TrackError(new Exception(errorSsl.PrimaryError + " " + sslErrorInfo)); 
					}
					catch (Exception e)
					{
						Crashes.TrackError(e);
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Builds the crash-report properties. Serializing the error object is best-effort: if it
		/// throws, that property is left out.
		/// </summary>
		private void TrackErrorOnPageError(AdvancedWebViewClient.AdvancedWebViewClientErrorType errorType, int errorCode, string description, string failingUrl, object errorObject)
		{
		    Dictionary<string, string> properties = new Dictionary<string, string>();
	        properties.Add("errorType", errorType.ToString());
	        properties.Add("errorCode", errorCode.ToString());
	        properties.Add("description", description);
	        properties.Add("failingUrl", failingUrl); 
	        
	        try
	        {
	        	var errorObjectString = Newtonsoft.Json.JsonConvert.SerializeObject(errorObject);
	        	properties.Add("errorObject", errorObjectString);
	        }
	        catch
	        {
	        }
	        
	        Crashes.TrackError(new Exception(description), properties); 
		}

		/// <summary>
		/// Hands the download to the native view together with the renderer's Context; the MIME
		/// type, length, disposition and user agent are not used here.
		/// </summary>
		public async void OnDownloadRequested(string url, string suggestedFilename, string mimeType, long contentLength,
			string contentDisposition, string userAgent)
		{
			await nativeWebView.HandleDownloadAsync(Context, url, suggestedFilename);
		}

		/// <summary>
		/// Returning true stops the WebView from loading the URL itself. Stay keeps the load in the
		/// WebView. External sends http and https to the browser and other schemes to the system
		/// launcher. Any other navigation type also returns false.
		/// </summary>
		public bool ShouldOverrideUrlLoading(string currentUrl, IWebResourceRequest request)
		{
			string requestUrl = request.Url.ToString();

			WebViewNavigationType navigationType = WebViewNavigationUtility.GetNavigationType(requestUrl,
				currentUrl, request.HasGesture, Element.ParentDomain);

			bool shouldOverrideUrlLoading = false;

			switch (navigationType)
			{
				case WebViewNavigationType.Stay:
					shouldOverrideUrlLoading = false;
					break;
				case WebViewNavigationType.External:
					shouldOverrideUrlLoading = true;
					var uri = HttpUtility.GetUri(requestUrl);
					try
					{
						if (uri.Scheme == "http" || uri.Scheme == "https")
						{
							// The open calls are not awaited, so only exceptions thrown
							// synchronously reach the catch blocks below.
							Xamarin.Essentials.Browser.OpenAsync(uri);
						}
						else
						{
							Xamarin.Essentials.Launcher.TryOpenAsync(uri);
						}
					}
					catch (ActivityNotFoundException)
					{
						// Looks like these URLs may not be handled correctly
					}
					catch (Exception e)
					{
						Crashes.TrackError(e);
					}

					break;
			}
			

			return shouldOverrideUrlLoading;
		}

		#endregion

		#region App Events

		/// <summary>
		/// Marks the content loaded after 500 ms, unless another load or unload happens first.
		/// </summary>
		protected void OnAppReady(object sender, EventArgs args)
		{
			SetContentLoaded(500);
		}
		
		/// <summary>
		/// Marks the content unloaded and asks the element to reload.
		/// </summary>
		protected void OnReloadWebView(object sender, EventArgs args)
		{
			SetContentAsUnloaded(true);
		}

		protected void OnAppResume(object sender, EventArgs args)
		{
		}

		protected void OnAppPause(object sender, EventArgs args)
		{
		}
		
		#endregion

		#region Views loading

		private void SetLoading(bool loading)
		{
			// Callbacks can arrive after the element is detached, so each helper here checks
			// Element first.
			if (Element == null)
			{
				return;
			}

			Element.SetIsLoading(loading);
		}
		
		private bool IsErrorSet()
		{
			if (Element == null)
			{
				return false;
			}

			return Element.Error != null;
		}

		/// <summary>
		/// A 401 or 403 on an app-domain URL is dropped entirely, while other 401 or 403 errors
		/// wait 5 s before being shown. A null or blank error clears Element.Error without changing
		/// the loading flag.
		/// </summary>
		private async void SetError(string error, string url = null, int errorCode = 0)
		{
			// The permission error sometimes appears at SSO authentication.
			// Permission errors come with 401 or 403 codes, so wait some seconds before showing the error.
			if (errorCode is 401 or 403)
			{
                var isAppDomain = WebViewNavigationUtility.IsGartetroAppDomain(url);
                if (isAppDomain)
                {
	                return;
                }
                await System.Threading.Tasks.Task.Delay(5000);
			}
			
			if (Element == null)
			{
				return;
			}

            // Reset loading only if the new value is not empty,
            // because a cleaning error event shouldn't stop the loading indicator
            if (!string.IsNullOrWhiteSpace(error))
            {
                SetLoading(false);

                Crashes.TrackError(new Exception(error));
            }

            Element.Error = error; 
		}

		/// <summary>
		/// Example: a call at t=0 with 500 ms and another at t=200 with 3000 ms. The first wakes at
		/// 500, finds a newer token and does nothing; only the second applies, at 3200.
		/// </summary>
		private async void SetContentLoaded(int delay)
		{
			var id = Guid.NewGuid().ToString();
			previousLoadID = id;

			await System.Threading.Tasks.Task.Delay(delay);

			if (previousLoadID == id)
			{
				if (Element == null)
				{
					return;
				}
				
				SetLoading(false);
				Element.SetContentAsLoaded();
			}
		}

		private void SetContentAsUnloaded(bool reload)
		{
			// Cleared before the element check, so pending loaded states are cancelled even when
			// the element is gone.
			previousLoadID = null;

			if (Element == null)
			{
				return;
			}
			
			GartetroApplication.Current.ApplicationEvents.AppIsNotReady();
			
			SetLoading(true);

			Element.SetContentAsUnloaded();

			if (reload)
			{
				Element.Reload();	
			}
		}
		#endregion

		/// <summary>
		/// Unsubscribes from the element, the app events and the native view before destroying it.
		/// This runs whatever the disposing flag is.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (Element != null)
			{
				Element.ReloadRequested -= OnReloadRequested;
				Element.BackNavigationChecking -= OnBackNavigationChecking;
				Element.BackNavigationRequested -= OnBackNavigationRequested;
				Element.ContentIsLoaded -= OnContentIsLoaded;
			}

			var appEvents = GartetroApplication.Current.ApplicationEvents;

			if (appEvents != null)
			{
				appEvents.OnAppOpenedFromUrl -= OnAppOpenedFromUrl;
				appEvents.OnAppPause -= OnAppPause;
				appEvents.OnAppResume -= OnAppResume;
				appEvents.OnAppReady -= OnAppReady;
				appEvents.OnReloadWebView -= OnReloadWebView;
			}
			
			if (nativeWebView != null)
			{
				nativeWebView.EnterFullscreenRequested -= OnEnterFullscreenRequested;
				nativeWebView.ExitFullscreenRequested -= OnExitFullscreenRequested;

				nativeWebView.OnDestroy();
				nativeWebView = null;
			}

			base.Dispose(disposing);
		}
	}
}
