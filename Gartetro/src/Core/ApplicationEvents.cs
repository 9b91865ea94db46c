/*
 * Acts as the app-wide event hub: platform code calls the public methods, which update the
 * readiness, background and location flags and raise the matching events for subscribers. Push
 * messages, and push tokens when push is allowed, are always stored in a DataQueues instance
 * first. They are delivered straight away only while IsAppReady is set, and each delivered item is
 * removed from the queue. When UserIsReady is later called with true, everything still queued is
 * replayed through the same delivery path. A startup deep link recorded by AppOpenedFromUrl is
 * handed out once by GetStartupUri.
 */
using Gartetro.Models;
using Gartetro.Models.Enums;
using Gartetro.Models.JavascriptModels;
using Gartetro.Utils;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Gartetro.Core
{
    public class ApplicationEvents
    {
        private DataQueues DataQueue { get; }
        public bool IsAppReady { get; private set; }
        public bool IsUserReady { get; private set; }
        public bool IsAppInBackground { get; private set; }
        public bool IsLocationProvider { get; private set; }
        private Uri _startupUri { get; set; }

        public ApplicationEvents()
        {
            IsAppReady = false;
            IsUserReady = false;
            DataQueue = new DataQueues();
            _startupUri = null;
            IsAppInBackground = false;
        }

        /// <summary>
        /// Returns the startup deep link at most once. The stored value is cleared on read, so
        /// later calls fall back to defaultUri. A fresh Uri is built from AbsoluteUri before the
        /// field is cleared.
        /// </summary>
        public Uri GetStartupUri(Uri defaultUri)
        {
            if(_startupUri != null)
            {
                var output = new Uri(_startupUri.AbsoluteUri);
                _startupUri = null;
                return output;
            }
            return defaultUri;
        }

        public void WebViewIsReady(object webviewReference)
        {
            OnWebViewReady?.Invoke(this, webviewReference);
        }

        /// <summary>
        /// Clears both readiness flags without raising any event. Push data arriving afterwards is
        /// only queued, not delivered, because delivery checks IsAppReady.
        /// </summary>
        public void AppIsNotReady()
        {
            IsAppReady = false;
            IsUserReady = false;
        }
        public void AppIsReady()
        {
            IsAppReady = true;
            OnAppReady?.Invoke(this, EventArgs.Empty);
        }

        public void ReadyForWebClientConfiguration()
        {
            IsReadyForWebClientConfiguration = true;
            OnReadyForWebClientConfiguration?.Invoke(this, EventArgs.Empty);
        }
        public bool IsReadyForWebClientConfiguration { get; private set; }

        /// <summary>
        /// Passing false only clears the flag. Passing true replays queued messages first and then
        /// tokens. Each replay removes its item from the queue, which is why the loops run over
        /// copied lists rather than the queues themselves. An exception during a replay is
        /// swallowed and ends the rest of that loop, leaving the remaining items queued. This
        /// replay does not check IsAppReady.
        /// </summary>
        public void UserIsReady(bool isReady = true)
        {
            IsUserReady = isReady;
            if(isReady)
            {
                try
                {
                    var pushMessages = new List<PushNotificationMessageModel>(DataQueue.PushMessageQueue);
                    if (pushMessages.Any()) pushMessages.ForEach(x => this.InvokePushMessageRecieved(x));
                }
                catch { }

                try
                {
                    var pushTokens = new List<string>(DataQueue.PushTokenQueue);
                    if (pushTokens.Any()) pushTokens.ForEach(x => this.InvokePushTokenRefreshed(x));
                }
                catch { }
            }
        }

        public void ErrorHappend(Exception ex)
        {
            OnErrorHappend?.Invoke(this, ex);
        }

        public void AppHasResumed()
        {
            IsAppInBackground = false;
            OnAppResume?.Invoke(this, EventArgs.Empty);
        }

        public void AppHasPaused()
        {
            IsAppInBackground = true;
            OnAppPause?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tokens are dropped entirely unless the user is logged in and allows push. Queuing comes
        /// before delivery, and delivery removes the token again, so a token stays queued only
        /// while the app is not ready.
        /// </summary>
        public void PushTokenRefreshed(string token)
        {
            if(NotificationUtility.PushNotificationsAllowed)
            {
                // Save token on queue if app is not ready (e.g. when user has been logged out)
                DataQueue.AddPushToken(token);

                // send invoke if the platform is ready
                if (IsAppReady) this.InvokePushTokenRefreshed(token);
            }
        }

        /// <summary>
        /// The badge is updated whenever the message carries one, even if the message itself is
        /// only queued. A message with the same Id as one already queued replaces it.
        /// </summary>
        public void PushMessageRecieved(PushNotificationMessageModel message)
        {
            if (message.Badge.HasValue) NotificationUtility.SetBadge(message.Badge.Value);

            // Save message on queue if app is not ready (e.g. when user has been logged out)
            DataQueue.AddPushMessage(message);

            // send invoke if the platform is ready
            if (IsAppReady) this.InvokePushMessageRecieved(message);
        }

        /// <summary>
        /// Only URLs on the configured app host are accepted; other hosts return false and raise
        /// nothing. When isStartup is true, the URL is also kept for GetStartupUri.
        /// </summary>
        public bool AppOpenedFromUrl(Uri uri, bool isStartup = false)
        {
            if (WebViewNavigationUtility.IsGartetroAppDomain(uri))
            {
                if(isStartup) _startupUri = uri;
                OnAppOpenedFromUrl?.Invoke(this, uri);
                return true;
            }
            return false;
        }

        public void ReloadWebView()
        {
            OnReloadWebView?.Invoke(this, EventArgs.Empty);
        }
        public void ChangeStatusBarColor(StatusBarColorsModel model)
        {
            OnStatusBarColorChange?.Invoke(this, model);
        }
        public void ToogleWebview(bool enable, string message = null, bool showLoader = false)
        {
            OnWebviewToggle?.Invoke(this, new ApplicationWebviewToggle { 
                Enable = enable,
                Message = message,
                ShowLoader = showLoader
            });
        }

        public void ChangeAllowedScreenOrientation(AppScreenOrientation allowedOrientation)
        {
            OnChangeAllowedOrientation?.Invoke(this, allowedOrientation);
        }

        #region Invokes
        /// <summary>
        /// Subscribers are notified before the item is removed from the queue, so the item is
        /// dequeued even when nobody is subscribed. If a handler throws, the removal is skipped and
        /// the item stays queued.
        /// </summary>
        private void InvokePushMessageRecieved(PushNotificationMessageModel message)
        {
            OnPushMessageRecieved?.Invoke(this, message);
            DataQueue.RemovePushMessage(message);
        }

        private void InvokePushTokenRefreshed(string token)
        {
            OnPushTokenRefreshed?.Invoke(this, token);
            DataQueue.RemovePushToken(token);
        }
        #endregion Invokes

        #region Events
        public event EventHandler<string> OnPushTokenRefreshed;
        public event EventHandler<PushNotificationMessageModel> OnPushMessageRecieved;
        public event EventHandler<Exception> OnErrorHappend;
        public event EventHandler<Uri> OnAppOpenedFromUrl;
        public event EventHandler<object> OnWebViewReady;
        public event EventHandler OnAppResume;
        public event EventHandler OnAppPause;
        public event EventHandler OnReadyForWebClientConfiguration;
        public event EventHandler OnAppReady;
        public event EventHandler OnReloadWebView;
        public event EventHandler<ApplicationWebviewToggle> OnWebviewToggle;
        public event EventHandler<StatusBarColorsModel> OnStatusBarColorChange;
        public event EventHandler<AppScreenOrientation> OnChangeAllowedOrientation;
        public event EventHandler<LocationChangedModel> OnLocationProviderChanged;

        /// <summary>
        /// Records whether GPS is enabled in IsLocationProvider before notifying subscribers.
        /// </summary>
        public void LocationProviderChanged(LocationChangedModel locationChangedModel)
        {
            IsLocationProvider = locationChangedModel.IsGpsEnabled;
            OnLocationProviderChanged?.Invoke(this, locationChangedModel);
        }
        #endregion Events
    }

    /// <summary>
    /// Payload for ToogleWebview: whether the web view is enabled, an optional message, and whether
    /// to show a loader.
    /// </summary>
    public class ApplicationWebviewToggle
    {
        public ApplicationWebviewToggle() { }
        public bool Enable { get; set; }
        public string Message { get; set; }
        public bool ShowLoader { get; set; }
    }
}
