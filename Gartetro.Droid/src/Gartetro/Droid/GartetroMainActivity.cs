/*
 * Hosts the Xamarin.Forms application on Android and passes Android lifecycle callbacks on to the
 * shared GartetroApplication events. OnCreate sets up Forms, popups, push, App Center, the
 * broadcast receivers and the DroidApplication. It then may start an enterprise update check and
 * finally sends the launch intent through the push and URL handlers; OnNewIntent sends later
 * intents through the same handlers. Screen orientation is kept in two fields: a default chosen by
 * device idiom and an optional temporary override set by OnChangeAllowedOrientation, which
 * OnConfigurationChanged applies again after rotation. Activity and permission results go to
 * whichever AdvancedWebView was last given to RegisterWebView.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZXing.Net.Mobile.Android;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using GarbeVia.Droid;
using Gartetro.Core;
using Gartetro.Droid.Models;
using Gartetro.Droid.Utils;
using Gartetro.Droid.Utils.Broadcast;
using Gartetro.Droid.Utils.Converters;
using Gartetro.Handler;
using Gartetro.Models;
using Gartetro.Models.Enums;
using Gartetro.Resources;
using Gartetro.Utils;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Forms;
using Application = Android.App.Application;
using AppScreenOrientation = Gartetro.Models.Enums.AppScreenOrientation;
using DroidApplication = Gartetro.Droid.DroidApplication;
using Exception = System.Exception;
using Rg.Plugins.Popup;
using ZXing.Net.Mobile.Forms.Android;
using AndroidX.Biometric;

namespace Gartetro.Droid
{
    /// <summary>
    /// Concrete subclasses supply the notification and launcher icon resource ids; the lifecycle,
    /// push, link and orientation handling below is shared.
    /// </summary>
    public abstract class GartetroMainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IMainActivity
    {
        /// <summary>
        /// Created in OnCreate and captured by the update dialog callbacks to reach
        /// ApplicationEvents.
        /// </summary>
        private DroidApplication _app;
        /// <summary>
        /// Null until RegisterWebView is called; OnActivityResult and OnRequestPermissionsResult
        /// call into it directly.
        /// </summary>
        private AdvancedWebView _advancedWebView;
        
        /// <summary>
        /// Set once in OnCreate, Portrait on phones and User elsewhere, and used as the fallback
        /// whenever no temporary orientation is active.
        /// </summary>
        private ScreenOrientation _defaultScreenOrientation;
        /// <summary>
        /// Null means no override. It is set by OnChangeAllowedOrientation and only read by
        /// OnConfigurationChanged on phones.
        /// </summary>
        private AppScreenOrientation? _temporaryScreenOrientation;

        public int REQUEST_INSTALL = 1337420;

        /// <summary>
        /// Registered in OnCreate and unregistered in OnDestroy, so it listens for the whole life
        /// of the activity.
        /// </summary>
        private DownloadBroadReceiver downloadReceiver;
        /// <summary>
        /// Registered in OnResume and unregistered in OnPause, so provider changes are only
        /// received while the activity is in the foreground.
        /// </summary>
        private LocationProviderChangedReceiver locationReceiver;
        
        #region FB

        private Xamarin.Facebook.ICallbackManager _facebookCallbackManager;

        internal Xamarin.Facebook.ICallbackManager FacebookCallbackManager
        {
            get
            {
                // Created lazily on first access and then reused, so every caller and
                // OnActivityResult share one callback manager instance.
                return _facebookCallbackManager ?? (_facebookCallbackManager = Xamarin.Facebook.CallbackManagerFactory.Create());
            }
        }

        #endregion

        public abstract int GetNotificationIconId();

        public abstract int GetLauncherIconId();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Forms.Init runs first because Device.Idiom, read just below, is only available after
            // Forms has been initialised.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            if (Device.Idiom == TargetIdiom.Phone)
            {
                // For phones, set the default screen orientation to Portrait.
                _defaultScreenOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                // For other devices, let the user's orientation preference decide.
                _defaultScreenOrientation = ScreenOrientation.User;
            }

            // Apply the adjusted screen orientation at the start of the application.
            this.RequestedOrientation = _defaultScreenOrientation;

            base.OnCreate(savedInstanceState);

            Popup.Init(this);
            
            // ConfigurePush is async void, so it returns at its first await and the rest of
            // OnCreate runs while push registration is still pending.
            ConfigurePush();

            Dependencies.Register();

            AppCenter.Start(PlatformConstantsUtility.AppCenterSecret, typeof(Analytics), typeof(Crashes));
                        
            // Gives the current-activity plugin this activity and its saved state before the Forms
            // application is loaded.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            LocalNotificationUtility.InitLocalNotificationChannel();

            // Both receivers are created here, but only the download receiver is registered now;
            // the location receiver waits until OnResume.
            downloadReceiver = new DownloadBroadReceiver();
            locationReceiver = new LocationProviderChangedReceiver();

            // Marked exported so the system DownloadManager's completion broadcast can reach the
            // receiver.
            ContextCompat.RegisterReceiver(this, downloadReceiver, new IntentFilter(DownloadManager.ActionDownloadComplete), ContextCompat.ReceiverExported);

            CachedImageRenderer.Init(true);
            // Configuration is built from the app's assets and handed to DroidApplication together
            // with this activity, which LoadApplication then hosts.
            var configuration = DroidApplication.ComposeConfiguration(Assets);
            _app = new DroidApplication(configuration, this);
            LoadApplication(_app);

            // Enterprise Update
            if (_app.ConfigurationInfo.IsEnterprise)
            {
                // The check runs on a background task, so OnCreate goes on to
                // AfterApplicationLoadedStep without waiting for it.
                UpdateApp();
            }            

            AfterApplicationLoadedStep();
        }

        /// <summary>
        /// Looks for a newer build off the main thread and, when one is found, shows a dialog on
        /// the main thread that can't be closed by touching outside it. Required updates get only
        /// the update button; optional ones also get a skip button. The webview is switched off
        /// before the dialog appears and back on only through the skip path.
        /// </summary>
        private void UpdateApp()
        {
            // The localized strings are read on the calling thread before Task.Run, and the
            // closures below capture them.
            string title = AppResources.ENTERPRISE_UPDATE_ALERT_TITLE;
            string message = AppResources.ENTERPRISE_UPDATE_ALERT_MESSAGE;
            string confirmButton = AppResources.ENTERPRISE_UPDATE_ALERT_CONFIRM_BUTTON;
            string cancleButton = AppResources.ENTERPRISE_UPDATE_ALERT_CANCEL_BUTTON;

            Task.Run(async () =>
            {
                // Check for update
                var result = await AppUpdateUtility.CheckForUpdate();

                // A null result means no update is offered, and nothing is shown.
                if (result != null)
                {
                    // This try wraps only the BeginInvokeOnMainThread call; the dialog code inside
                    // runs later on the main thread.
                    try
                    {
                        // Show an update dialog
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            Android.App.AlertDialog.Builder dialogBuilder = new Android.App.AlertDialog.Builder(this);
                            Android.App.AlertDialog alert = dialogBuilder.Create();
                            alert.SetTitle(title);
                            alert.SetMessage(message);
                            // Together with having no skip button for required updates, this
                            // leaves the user only the offered buttons to leave the dialog.
                            alert.SetCanceledOnTouchOutside(false);

                            if (!result.IsRequiredUpdate)
                            {
                                //Add cancle (skip update) button
                                alert.SetButton(cancleButton, (c, ev) =>
                                {
                                    //Mark this update as skipped and start the app
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // Only mark as skipped if the new version does not require update - so forcing this version to appear each time when the update is not required
                                        if (UserHandler.IsLoggedIn) // There wont be possibility to login from login page...so cannot save the value
                                        {
                                            AppUpdateUtility.SaveUpdateCheck(result);
                                        }

                                        // After a skip the webview is switched on again with true,
                                        // so the app continues normally.
                                        _app.ApplicationEvents.ToogleWebview(true);
                                    });
                                });
                            }

                            // Add update button
                            alert.SetButton2(confirmButton, (c, ev) =>
                            {
                                try
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        string fullscreenMessage = AppResources.ENTERPRISE_UPDATE_ALERT_CONFIRM_PAGE_MESSAGE;
                                        // Shows the confirm-page message while the update runs;
                                        // once UpdateToVersionAsync reports back, the callback
                                        // calls again with the same message but without the third
                                        // argument.
                                        _app.ApplicationEvents.ToogleWebview(false, fullscreenMessage, true);

                                        //Update to new version
                                        AppUpdateUtility.UpdateToVersionAsync(result, updateResult =>
                                        {
                                            _app.ApplicationEvents.ToogleWebview(false, fullscreenMessage);
                                        });
                                    });

                                }
                                catch (Exception ex)
                                {
                                    //Track exception
                                    Crashes.TrackError(ex);
                                }
                            });

                            //Hide the webview before showing - as this is not started, so it will crash
                            _app.ApplicationEvents.ToogleWebview(false);

                            //Show dialog
                            alert.Show();
                        });
                    }
                    catch (Exception ex)
                    {
                        //Track exception
                        Crashes.TrackError(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Only the download receiver is unregistered here because the location receiver is already
        /// handled by OnPause. The shared application is shut down before the base activity is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            UnregisterReceiver(downloadReceiver);
            GartetroApplication.Current.Destroy();
            base.OnDestroy();
        }

        /// <summary>
        /// Virtual so subclasses can add work after the app is loaded; an override that skips the
        /// base call loses push handling, link handling and the orientation subscription.
        /// </summary>
        protected virtual void AfterApplicationLoadedStep()
        {
            HandleNewPushMessages(Intent);
            // isStartup is true only here, which marks the URL as the one that launched the app,
            // unlike OnNewIntent where it stays false.
            HandleUrlOpener(Intent, true);

            // Orientation changes raised before this subscription, which happens once per
            // OnCreate, are not seen by this activity.
            GartetroApplication.Current.ApplicationEvents.OnChangeAllowedOrientation += OnChangeAllowedOrientation;
        }

        /// <summary>
        ///		This is the android lifecycle method for when the activity is already open and a new intent is given. (The Singletop launch mode for activities, in our case just this MainActivity)
        /// </summary>
        /// <param name="intent">The intent delivered to the activity.</param>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Push extras are handled before the URL, the same order as at startup.
            HandleNewPushMessages(intent);
            HandleUrlOpener(intent);
        }

        protected override void OnPause()
        {
            // Paired with the registration in OnResume, so each pause removes exactly the
            // registration the preceding resume made.
            UnregisterReceiver(locationReceiver);
            base.OnPause();
            GartetroApplication.Current.ApplicationEvents.AppHasPaused();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // From API 34 a runtime-registered receiver has to declare whether it is exported, so
            // ContextCompat registers it as not exported; older versions use the plain overload.
            if ((int)Build.VERSION.SdkInt >= 34) { ContextCompat.RegisterReceiver(this, locationReceiver, new IntentFilter(LocationManager.ProvidersChangedAction), ContextCompat.ReceiverNotExported); }
            else { RegisterReceiver(locationReceiver, new IntentFilter(LocationManager.ProvidersChangedAction)); }

            GartetroApplication.Current.ApplicationEvents.AppHasResumed();
        }

        /// <summary>
        /// Maps the shared orientation to an Android one and remembers it as the temporary
        /// override. Example: Landscape sets RequestedOrientation to Landscape and stores
        /// Landscape; All maps to User; Undefined clears the override and restores the idiom
        /// default, Portrait on phones and User elsewhere.
        /// </summary>
        public void OnChangeAllowedOrientation(object sender, AppScreenOrientation orientation)
        {
            ScreenOrientation androidOrientation = _defaultScreenOrientation;
            switch (orientation)
            {
                case AppScreenOrientation.Landscape:
                    androidOrientation = ScreenOrientation.Landscape;
                    break;
                case AppScreenOrientation.Portrait:
                    androidOrientation = ScreenOrientation.Portrait;
                    break;
                case AppScreenOrientation.All:
                    androidOrientation = ScreenOrientation.User;
                    break;
                case AppScreenOrientation.Undefined:
                default:
                    break;
            }

            if (orientation == AppScreenOrientation.Undefined)
            {
                _temporaryScreenOrientation = null;
            }
            else
            {
                _temporaryScreenOrientation = orientation;
            }

            this.RequestedOrientation = androidOrientation;
        }

        #region Push Notification Logic

        /// <summary>
        /// Called from OnCreate without being awaited. When notifications are disallowed, it clears
        /// the badge count to zero and removes the FCM registration instead of registering.
        /// </summary>
        public async void ConfigurePush()
        {
            if (NotificationUtility.PushNotificationsAllowed)
            {
                //This can ask user what to do, on older devices does not need permission
                FCMUtility.IsPlayServicesAvailable(this);

                await FCMUtility.RegisterForPushNotifications(this);
            }

            else
            {
                NotificationUtility.SetBadge(0);
                FCMUtility.RemoveFCM();
            }
        }

        /// <summary>
        /// Only on API 23 and above, and only when the package is not already exempt, opens the
        /// system request to ignore battery optimizations for this app.
        /// </summary>
        private void DisableBatteryOptimizations()
        {
            var batteryManager = (Android.OS.PowerManager)GetSystemService(Context.PowerService);
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23 && !batteryManager.IsIgnoringBatteryOptimizations(PackageName))
            {
                // Battery optimization - don't kill background process
                Android.Content.Intent intent = new Android.Content.Intent();
                intent.SetAction(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
                // The request intent identifies the app through a package URI built as "package:"
                // followed by the package name.
                intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
                StartActivity(intent);
            }
        }

        #endregion Push Notification Logic

        /// <summary>
        /// Only intents with extras are inspected. When PushMessageConverter recognises a push, the
        /// message is flagged as clicked and shown, raised through ApplicationEvents, and a click
        /// delivery report is sent if it carries a callback. A conversion failure is tracked and
        /// reported as an app error.
        /// </summary>
        private void HandleNewPushMessages(Intent intent)
        {                      
            if (intent?.Extras != null)
            {
                // Deeplink after click on notification alert
                try
                {                   
                    if (PushMessageConverter.IsPushNotification(intent.Extras))
                    {
                        try
                        {
                            var convertedMessage = PushMessageConverter.Convert(intent.Extras);
                            // Both flags are set before the event is raised, so handlers see the
                            // message as already displayed and opened.
                            convertedMessage.WasClicked = true;
                            convertedMessage.HasBeenShown = true;
                            GartetroApplication.Current.ApplicationEvents.PushMessageRecieved(convertedMessage);

                            if (convertedMessage.ClickDeliveryReportCallback != null)
                            {
                                NotificationUtility.SendDeliveryReport(convertedMessage.ClickDeliveryReportCallback);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            GartetroApplication.Current.ApplicationEvents.ErrorHappend(ex);
                        }
                    }

                    // Every extra is logged at debug level as a string, whether or not the intent
                    // was a push.
                    foreach (var key in intent.Extras.KeySet())
                    {
                        Android.Util.Log.Debug("GARTETRO>>>FCMBUILD", $"{key}:{intent.Extras.GetString(key)}");
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Only data whose runtime type is a subclass of Android.Net.Uri is converted, and the
        /// event is raised only when HttpUtility.GetUri returns a non-null Uri.
        /// </summary>
        private void HandleUrlOpener(Intent intent, bool isStartup = false)
        {
            if (intent?.Data != null && intent.Data.GetType().IsSubclassOf(typeof(Android.Net.Uri)))
            {
                Uri appLinkUri = HttpUtility.GetUri(intent.DataString);

                if (appLinkUri != null)
                {
                    GartetroApplication.Current.ApplicationEvents.AppOpenedFromUrl(appLinkUri, isStartup);
                }
            }
        }

        /// <summary>
        /// On phones this applies the temporary override again, or the default when there is none.
        /// Example: with override All, a phone turned to landscape is locked to Landscape until the
        /// next configuration change. On other devices the orientation is always locked to the new
        /// one.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (_temporaryScreenOrientation.HasValue)
                {
                    switch (_temporaryScreenOrientation.Value)
                    {
                        case AppScreenOrientation.All:
                            LockOrientation(newConfig.Orientation);
                            break;
                        case AppScreenOrientation.Portrait:
                            this.RequestedOrientation = ScreenOrientation.Portrait;
                            break;
                        case AppScreenOrientation.Landscape:
                            this.RequestedOrientation = ScreenOrientation.Landscape;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    this.RequestedOrientation = _defaultScreenOrientation;
                }
            }
            else
            {
                LockOrientation(newConfig.Orientation);
            }
        }

        /// <summary>
        /// Anything other than Landscape, including square or undefined, locks to Portrait.
        /// </summary>
        private void LockOrientation(Orientation orientation)
        {
            if (orientation == Orientation.Landscape)
            {
                this.RequestedOrientation = ScreenOrientation.Landscape;
            }
            else
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            // Every activity result goes to the registered webview before the Facebook check.
            _advancedWebView.OnActivityResult(requestCode, resultCode, intent);
            
            // Handle Facebook login
            if (GartetroApplication.Current.ConfigurationInfo.FacebookSharingEnabled)
            {
                try
                {
                    // The Facebook callback manager is only created, through the lazy property,
                    // when sharing is enabled in the configuration.
                    FacebookCallbackManager.OnActivityResult(requestCode, (int)resultCode, intent);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Results go first to the base activity, then to the shared PermissionsHandler, then
            // to the registered webview.
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            _advancedWebView.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
        /// <summary>
        /// Destroys the previous webview only when a different instance is registered, so
        /// registering the same one again changes nothing. Passing null destroys the current
        /// webview and leaves the field null.
        /// </summary>
        public virtual void RegisterWebView(AdvancedWebView advancedWebView)
        {
            // Release old webview
            if ((_advancedWebView != null) && (_advancedWebView != advancedWebView))
            {
                _advancedWebView.Destroy();
                _advancedWebView = null;
            }

            _advancedWebView = advancedWebView;
        }

    }
}
