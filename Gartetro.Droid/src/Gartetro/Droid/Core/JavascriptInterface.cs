/*
 * Connects a WebView page to native Android features and sends native events back into that page.
 * The page calls the methods marked with Export and JavascriptInterface by their export names, for
 * example "basic_getAppInfo". Each method either returns a JSON string at once, or answers later
 * by building a script that calls a function on the page's callback object (named by the shared
 * interface's CallbackName) and running it through InvokeJS. Application events subscribed in the
 * constructor (push token, push message, resume, pause) reach the page the same way. Most entry
 * points catch their exceptions and report them to App Center crash tracking instead of returning
 * them to JavaScript.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Webkit;
using AndroidX.Biometric;
using Java.Interop;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using Gartetro.Core;
using Gartetro.Core.Extensions;
using Gartetro.Droid.Core.Biometric;
using Gartetro.Models;
using Gartetro.Models.JavascriptModels;
using Gartetro.Models.JavascriptModels.Biometric;
using Gartetro.Utils;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Gartetro.Droid.Core
{
    /// <summary>
    /// Bridge object handed to JavaScript; it extends Java.Lang.Object so the Android runtime can
    /// hold it, and platform-neutral state and logic are delegated to SharedJavascriptInterface.
    /// </summary>
    public class JavascriptInterface : Java.Lang.Object
    {
        #region "JS INTERFACE SETUP"
        /// <summary>
        /// Public static name for this bridge, readable without an instance of the class.
        /// </summary>
        public static string JsInterfaceName = "NativeBridge";

        /// <summary>
        /// Held weakly so the bridge does not keep the WebView alive; once the WebView is
        /// collected, InvokeJS quietly drops every script.
        /// </summary>
        private readonly WeakReference<Android.Webkit.WebView> _nativeWebView;
        private readonly SharedJavascriptInterface _shared;

        /// <summary>
        /// Kept in a field so the Facebook callback stays referenced while the share dialog can
        /// still report back; each share call replaces it.
        /// </summary>
        private ShareCallback? _shareCallback;

        public JavascriptInterface(Android.Webkit.WebView nativeWebView)
        {
            _shared = new SharedJavascriptInterface();
            _nativeWebView = new WeakReference<Android.Webkit.WebView>(nativeWebView);
            // Runs the activity cast once, purely for its side effect: if the current activity is
            // some other type, the cast throws and construction fails here rather than on a later
            // call.
            var _ = GetMainActivity();

            // These subscriptions stay attached to the application-wide events object, so every
            // later push, resume and pause event is forwarded to the page through this instance.
            var appEvents = GartetroApplication.Current.ApplicationEvents;
            appEvents.OnPushTokenRefreshed += OnPushTokenRefreshed;
            appEvents.OnPushMessageRecieved += OnPushMessageRecieved;
            appEvents.OnReadyForWebClientConfiguration += OnReadyForWebClientConfiguration;
            appEvents.OnAppResume += OnAppResume;
            appEvents.OnAppPause += OnAppPause;
        }

        /// <summary>
        /// Posts the script to the UI thread, because the WebView may only be touched there. The
        /// script runs only if the WebView is still alive and its current URL is non-blank and
        /// passes IsGartetroDomain, so events raised while another site is loaded are dropped. The
        /// result is ignored (null callback). Only errors raised while scheduling are caught here;
        /// errors inside the lambda happen later on the UI thread.
        /// </summary>
        private void InvokeJS(string js)
        {
            try
            {
                CrossCurrentActivity.Current.Activity.RunOnUiThread(() =>
                {
                    if (_nativeWebView.TryGetTarget(out Android.Webkit.WebView? nativeWebView))
                    {
                        if (!string.IsNullOrWhiteSpace(nativeWebView?.Url) && WebViewNavigationUtility.IsGartetroDomain(nativeWebView.Url))
                        {
                            nativeWebView.EvaluateJavascript(js, null);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Direct cast of the current activity: it yields null when there is no current activity
        /// and throws when the activity is another type, which is why callers add "!".
        /// </summary>
        private GartetroMainActivity? GetMainActivity()
        {
            return (GartetroMainActivity)CrossCurrentActivity.Current.Activity;
        }

        #endregion

        #region "Push"
        /// <summary>
        /// Builds the token model from configuration and app info and passes it to
        /// push.newPushToken as a single-quoted JavaScript string, so the JSON goes through
        /// ToJavaScriptSafeJson before it is placed inside the quotes.
        /// </summary>
        public void OnPushTokenRefreshed(object sender, string token)
        {
            string providerReference = GartetroApplication.Current.ConfigurationInfo.ProviderReference!;
            string pushProviderType = GartetroApplication.Current.ConfigurationInfo.PushProviderType!;
            // The "!" on the two configuration values only silences nullability warnings; a null
            // value still goes into the model unchanged.
            PushTokenModel push = new PushTokenModel(token, providerReference, pushProviderType, AppUtility.AppInfo.NotificationFeatures, Android.App.Application.Context.PackageName, AppUtility.AppInfo.PushTokenType, NativeAppOS.Android);
            var js = $"{_shared.CallbackName}.push.newPushToken('{push.ToJavaScriptSafeJson()}');";
            InvokeJS(js);
        }

        public void OnPushMessageRecieved(object sender, PushNotificationMessageModel message)
        {
            var js = $"{_shared.CallbackName}.push.messageRecieved('{message.ToJavaScriptSafeJson()}');";
            InvokeJS(js);
        }
        #endregion
        #region "Events"

        private void OnReadyForWebClientConfiguration(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The page gets the current UTC time as the resume date, with DeviceId set to null.
        /// </summary>
        public void OnAppResume(object sender, EventArgs args)
        {
            AppResumeModel resume = new AppResumeModel
            {
                Date = DateTimeOffset.UtcNow,
                DeviceId = null
            };
            var js = $"{_shared.CallbackName}.basic.onAppResume('{resume.ToJavaScriptSafeJson()}');";
            InvokeJS(js);
        }

        public void OnAppPause(object sender, EventArgs args)
        {
            // Unlike resume, pause sends a bare timestamp string formatted by ToUnifiedString, not
            // a JSON object.
            string resume = DateTimeOffset.UtcNow.ToUnifiedString();
            var js = $"{_shared.CallbackName}.basic.onAppPause('{resume}');";
            InvokeJS(js);
        }
        #endregion

        #region "Basic Methods"

        /// <summary>
        /// Lets the page discover the bridge. Every method carrying ExportAttribute is reflected,
        /// and its export name is split at '_', so "user_isLoggedIn" gives group "user" and name
        /// "isLoggedIn", passed as (name, group). Every export name therefore needs an underscore:
        /// without one, splitArr[1] throws and the whole call fails.
        /// </summary>
        [Export("basic_getAvailableMethods")]
        [JavascriptInterface]
        public string Basic_GetAvailableMethods()
        {
            List<AvailableMethodsModel> models = new List<AvailableMethodsModel>();
            var methods = JSInterfaceReflection.GetMethods(typeof(JavascriptInterface), typeof(ExportAttribute));
            foreach (var method in methods)
            {
                var model = new AvailableMethodsModel();

                var methodSignature = JSInterfaceReflection.GetAttribute<ExportAttribute>(method);
                var splitArr = methodSignature.Name.Split('_');

                model.Method = new JSMethodAttribute(splitArr[1], splitArr[0]);

                // Missing description or parameter attributes are swallowed, so such a method is
                // still listed with those fields left unset.
                try
                {
                    model.Description = JSInterfaceReflection.GetAttribute<JSDescriptionAttribute>(method);
                }
                catch
                {
                }

                try
                {
                    model.Parameters = JSInterfaceReflection.GetAttributes<JSParameterAttribute>(method);
                }
                catch
                {
                }

                models.Add(model);
            }
            return JsonConvert.SerializeObject(models);
        }

        [Export("basic_getAppInfo")]
        [JavascriptInterface]
        public string Basic_GetAppInfo()
        {
            // Serializes the shared app info with Json.NET's default settings.
            return JsonConvert.SerializeObject(_shared.Basic_GetAppInfo());
        }
        [Export("basic_readyForWebClientConfiguration")]
        [JavascriptInterface]
        public void Basic_ReadyForWebClientConfiguration()
        {
            try
            {
                // Raises the application-wide ready event. A failure is only tracked, so the
                // JavaScript caller never sees it.
                GartetroApplication.Current.ApplicationEvents.ReadyForWebClientConfiguration();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Takes an optional JSON payload with a statusBar object. The colour changes only when
        /// parsing yields a non-null StatusBar. A malformed payload is tracked and skipped, and
        /// AppIsReady is raised after the try in every case, so bad input does not hold up startup.
        /// </summary>
        [Export("basic_appIsReady")]
        [JavascriptInterface]
        [JSParameter("statusBar", "statusBar object", false)]
        public void Basic_AppIsReady(string model)
        {
            ApplicationEvents appEvents = GartetroApplication.Current.ApplicationEvents;
            try
            {
                if (!string.IsNullOrWhiteSpace(model))
                {
                    AppReadyModel appReadyModel = JsonConvert.DeserializeObject<AppReadyModel>(model);
                    if (appReadyModel?.StatusBar != null)
                    {
                        appEvents.ChangeStatusBarColor(appReadyModel.StatusBar);
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            appEvents.AppIsReady();
        }

        [Export("basic_reload")]
        [JavascriptInterface]
        public void Basic_Reload()
        {
            GartetroApplication.Current.ApplicationEvents.ReloadWebView();
        }
        #endregion
        #region "User Methods"

        /// <summary>
        /// The order matters: shared login state is set first, then UserIsReady(true) is raised,
        /// then push is switched to match allowPush. On Android 13 (Tiramisu) and later, the
        /// runtime POST_NOTIFICATIONS permission is also requested.
        /// </summary>
        [Export("user_isLoggedIn")]
        [JavascriptInterface]
        [JSParameter("allowPush", "boolean", true)]
        public void User_IsLoggedIn(bool allowPush)
        {
            try
            {
                _shared.User_IsLoggedIn(allowPush);

                GartetroApplication.Current.ApplicationEvents.UserIsReady(true);

                // Push_TogglePush is async void, so its FCM registration finishes after this
                // method returns, and exceptions thrown inside it do not reach this catch.
                Push_TogglePush(allowPush);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    Utils.PermissionUtility.AskForPermission(GetMainActivity(), Android.Manifest.Permission.PostNotifications, REQUEST_PERMISSIONS_POST_NOTIFICATION);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Logout reverses the login order: push is switched off before the shared login state is
        /// cleared and UserIsReady(false) is raised.
        /// </summary>
        [Export("user_isLoggedOut")]
        [JavascriptInterface]
        public void User_IsLoggedOut()
        {
            try
            {
                Push_TogglePush(false);

                _shared.User_IsLoggedOut();

                GartetroApplication.Current.ApplicationEvents.UserIsReady(false);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        [Export("user_getLoginStatus")]
        [JavascriptInterface]
        public bool User_GetLoginStatus()
        {
            // Returned synchronously to JavaScript as a boolean.
            return _shared.User_LoginStatus();
        }
        #endregion

        #region "Biometric Methods"
        /// <summary>
        /// Reports whether biometrics can be used for the given user token. The request is parsed
        /// first, so bad JSON, or a JSON null whose UserToken is then read, ends in the outer catch
        /// as BIOMETRIC_UNKNOWN_ERROR. When hardware is available and a pin is already stored for
        /// the token, the status is raised from Available to Stored. The async checks block this
        /// thread with GetAwaiter().GetResult().
        /// </summary>
        [Export("biometric_getStatus")]
        [JavascriptInterface]
        public string Biometric_GetStatus(string jsonRequest)
        {
            BiometricStatusResultModel result = new BiometricStatusResultModel();
            BiometricAuthenticator biometricAuth = new BiometricAuthenticator();

            try
            {
                // used to validate request the json request
                BiometricRequestModel request = JsonConvert.DeserializeObject<BiometricRequestModel>(jsonRequest);

                try
                {
                    // CanAuthenticate returns a BiometricManager code, which
                    // ValidateBiometricAvailability turns into a status, error code and message.
                    var res = biometricAuth.CanAuthenticate();
                    result = ValidateBiometricAvailability(res);
                }
                catch (Exception ex)
                {
                    result.Status = BiometricStatus.Error;
                    result.ErrorCode = "BIOMETRIC_UNKNOWN_ERROR";
                    result.ErrorMessage = ex.Message;
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }

                // An error result is returned unchanged. Any other status apart from Available
                // (for example the default model from an unknown code) falls through to the final
                // return without a pin lookup.
                if (result.Status == BiometricStatus.Error)
                {
                    return result.ToJson();
                }
                else if (result.Status == BiometricStatus.Available)
                {
                    var isPinStored = biometricAuth.IsPinStoredAsync(request.UserToken).GetAwaiter().GetResult();
                    if (isPinStored)
                    {
                        result.Status = BiometricStatus.Stored;
                    }
                }
            }
            catch (Exception ex)
            {
                result.Status = BiometricStatus.Error;
                result.ErrorCode = "BIOMETRIC_UNKNOWN_ERROR";
                result.ErrorMessage = ex.Message;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return result.ToJson();
        }

        /// <summary>
        /// Prompts for biometrics and, on success, returns the pin stored for the user token. The
        /// MainPage cast sits outside the try, so the main page has to be a WebPage. When the page
        /// reports its WebView as hidden, the call answers BIOMETRIC_NOT_AVAILABLE before any
        /// prompt is shown.
        /// </summary>
        [Export("biometric_getPin")]
        [JavascriptInterface]
        public string Biometric_GetPin(string jsonRequest)
        {
            BiometricPinResultModel result = new BiometricPinResultModel();
            WebPage mainPage = (WebPage)GartetroApplication.Current.MainPage;

            if (mainPage.IsWebviewVisible == false)
            {
                result.Status = BiometricStatus.Error;
                result.ErrorCode = "BIOMETRIC_NOT_AVAILABLE";
                return result.ToJson();
            }

            try
            {
                // used to validate request the json request
                BiometricRequestModel request = JsonConvert.DeserializeObject<BiometricRequestModel>(jsonRequest);

                BiometricAuthenticator biometricAuth = new BiometricAuthenticator();
                // Blocks until the user finishes or dismisses the prompt; the text given is shown
                // on the prompt.
                BiometricAuthenticatorResult authResult = biometricAuth.GetBiometricAuthentication(GetMainActivity()!, request.UserToken, "Log on using biometrics").GetAwaiter().GetResult();

                if (authResult.Status == BiometricStatus.Success)
                {
                    string? storedPin = biometricAuth.GetStoredPinAsync(request.UserToken).GetAwaiter().GetResult();
                    // An empty or whitespace stored pin counts as no pin, even after a successful
                    // authentication.
                    if (!string.IsNullOrWhiteSpace(storedPin))
                    {
                        result.Status = BiometricStatus.Success;
                        result.PinCode = storedPin;
                        return result.ToJson();
                    }
                    else
                    {
                        result.Status = BiometricStatus.Error;
                        result.ErrorCode = "BIOMETRIC_NOT_AVAILABLE";
                        result.ErrorMessage = "No biometric was available to load";
                        return result.ToJson();
                    }
                }
                else
                {
                    // Any non-success prompt outcome is passed on unchanged, keeping the
                    // authenticator's own status, code and message.
                    result.Status = authResult.Status;
                    result.ErrorCode = authResult.ErrorCode;
                    result.ErrorMessage = authResult.ErrorMessage;
                    return result.ToJson();
                }
            }
            catch (Exception ex)
            {
                result.Status = BiometricStatus.Error;
                result.ErrorMessage = ex.Message;
                result.ErrorCode = "BIOMETRIC_UNKNOWN_ERROR";
            }

            return result.ToJson();
        }

        /// <summary>
        /// Removes the stored pin for the user token without a prompt. Only a true result from
        /// ClearStoredPin sets Success; a false result or an exception leaves Status at the model's
        /// default value.
        /// </summary>
        [Export("biometric_clearPin")]
        [JavascriptInterface]
        public string Biometric_ClearPin(string jsonRequest)
        {
            BiometricResultModel result = new BiometricResultModel();

            try
            {
                // used to validate request the json request
                BiometricRequestModel request = JsonConvert.DeserializeObject<BiometricRequestModel>(jsonRequest);

                BiometricAuthenticator biometricAuth = new BiometricAuthenticator();
                bool cleared = biometricAuth.ClearStoredPin(request.UserToken);

                if (cleared)
                {
                    result.Status = BiometricStatus.Success;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = "BIOMETRIC_UNKNOWN_ERROR";
                result.ErrorMessage = ex.Message;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return result.ToJson();
        }

        /// <summary>
        /// Stores the pin from the request only after the user passes a biometric prompt. Both a
        /// false result from SetStoredPinAsync and any exception are reported as
        /// BIOMETRIC_SAVE_FAILED, not as the unknown-error code the other biometric calls use.
        /// </summary>
        [Export("biometric_savePin")]
        [JavascriptInterface]
        public string Biometric_SavePin(string jsonRequest)
        {
            BiometricResultModel result = new BiometricResultModel();
            try
            {
                // used to validate request the json request
                BiometricSavePinRequestModel request = JsonConvert.DeserializeObject<BiometricSavePinRequestModel>(jsonRequest);

                BiometricAuthenticator biometricAuth = new BiometricAuthenticator();
                BiometricAuthenticatorResult authResult = biometricAuth.GetBiometricAuthentication(GetMainActivity()!, request.UserToken, "Enable biometric login").GetAwaiter().GetResult();

                if (authResult.Status == BiometricStatus.Success)
                {
                    var saved = biometricAuth.SetStoredPinAsync(request.UserToken, request.PinCode)
                                        .GetAwaiter()
                                        .GetResult();

                    if (!saved)
                    {
                        result.Status = BiometricStatus.Error;
                        result.ErrorCode = "BIOMETRIC_SAVE_FAILED";
                        result.ErrorMessage = "Failed to securely store pin.";
                        return result.ToJson();
                    }

                    result.Status = BiometricStatus.Success;
                    return result.ToJson();
                }
                else
                {
                    result.Status = authResult.Status;
                    result.ErrorCode = authResult.ErrorCode;
                    result.ErrorMessage = authResult.ErrorMessage;
                    return result.ToJson();
                }
            }
            catch (Exception ex)
            {
                result.Status = BiometricStatus.Error;
                result.ErrorCode = "BIOMETRIC_SAVE_FAILED";
                result.ErrorMessage = ex.Message;
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

            return result.ToJson();
        }

        /// <summary>
        /// Maps a BiometricManager.CanAuthenticate code to a result. Success gives Available with a
        /// single "FINGERPRINT" type. Each listed error gives Error with BIOMETRIC_NOT_AVAILABLE
        /// and a readable message. For example, BiometricErrorNoneEnrolled becomes
        /// Error/BIOMETRIC_NOT_AVAILABLE, which Biometric_GetStatus returns at once. Any other code
        /// returns a default model.
        /// </summary>
        private BiometricStatusResultModel ValidateBiometricAvailability(int code)
        {
            switch (code)
            {
                case BiometricManager.BiometricSuccess:
                    var statusModel = new BiometricStatusResultModel() { Status = BiometricStatus.Available };
                    statusModel.Types = new List<string>() { "FINGERPRINT" }; // assume its true until we can get things like strong vs weak biometrics
                    return statusModel;
                case BiometricManager.BiometricErrorStatusUnknown:
                    return new BiometricStatusResultModel() { Status = BiometricStatus.Error, ErrorCode = "BIOMETRIC_NOT_AVAILABLE", ErrorMessage = "Unable to determine whether the user can authenticate." };
                case BiometricManager.BiometricErrorUnsupported:
                    return new BiometricStatusResultModel() { Status = BiometricStatus.Error, ErrorCode = "BIOMETRIC_NOT_AVAILABLE", ErrorMessage = "The user can't authenticate because the specified options are incompatible with the current Android version." };
                case BiometricManager.BiometricErrorSecurityUpdateRequired:
                    return new BiometricStatusResultModel() { Status = BiometricStatus.Error, ErrorCode = "BIOMETRIC_NOT_AVAILABLE", ErrorMessage = "The user can't authenticate because a security vulnerability has been discovered with one or more hardware sensors." };
                case BiometricManager.BiometricErrorNoHardware:
                    return new BiometricStatusResultModel() { Status = BiometricStatus.Error, ErrorCode = "BIOMETRIC_NOT_AVAILABLE", ErrorMessage = "The user can't authenticate because there is no suitable hardware (e.g. no biometric sensor or no keyguard)." };
                case BiometricManager.BiometricErrorNoneEnrolled:
                    return new BiometricStatusResultModel() { Status = BiometricStatus.Error, ErrorCode = "BIOMETRIC_NOT_AVAILABLE", ErrorMessage = "The user can't authenticate because no biometric or device credential is enrolled." };
                case BiometricManager.BiometricErrorHwUnavailable:
                    return new BiometricStatusResultModel() { Status = BiometricStatus.Error, ErrorCode = "BIOMETRIC_NOT_AVAILABLE", ErrorMessage = "The user can't authenticate because the hardware is unavailable." };
                default:
                    return new BiometricStatusResultModel();
            }
        }
        #endregion

        /// <summary>
        /// Request code passed with the notification-permission request in User_IsLoggedIn.
        /// </summary>
        protected static readonly int REQUEST_PERMISSIONS_POST_NOTIFICATION = 14216;

        #region "Push Methods"
        /// <summary>
        /// Callable from JavaScript and also used by login and logout. Shared push state is updated
        /// synchronously first. When enabling, FCM registration is awaited, then the current token
        /// is sent to the page through push.newPushToken if its JSON is non-empty. When disabling,
        /// FCM is removed. Because it is async void, JavaScript gets control back before
        /// registration completes.
        /// </summary>
        [Export("push_togglePush")]
        [JavascriptInterface]
        [JSParameter("enabled", "bool", true)]
        public async void Push_TogglePush(bool enabled)
        {
            _shared.Push_TogglePush(enabled);

            GartetroMainActivity activity = GetMainActivity()!;

            if (enabled)
            {
                await Utils.FCMUtility.RegisterForPushNotifications(activity);

                var json = GetPushToken(activity).ToJavaScriptSafeJson();

                if (!string.IsNullOrEmpty(json))
                {
                    var js = $"{_shared.CallbackName}.push.newPushToken('{json}');";
                    InvokeJS(js);
                }
            }
            else
            {
                Utils.FCMUtility.RemoveFCM();
            }
        }

        [Export("push_getToken")]
        [JavascriptInterface]
        public string Push_GetToken()
        {
            // Returned as plain ToJson because the string goes straight back to the caller and is
            // not placed inside script source.
            return GetPushToken(GetMainActivity()!).ToJson();
        }

        /// <summary>
        /// Reads the token model from FCMUtility; both the toggle path and push_getToken go through
        /// this method.
        /// </summary>
        public PushTokenModel GetPushToken(GartetroMainActivity activity)
        {
            return Utils.FCMUtility.GetFCMPushTokenModel();
        }

        /// <summary>
        /// Sets the app badge count through the shared interface, but only while the app is in the
        /// foreground according to IsAppInBackground. Failures are tracked, not returned.
        /// </summary>
        [Export("push_setBadge")]
        [JavascriptInterface]
        [JSParameter("badgeCount", "int", true)]
        public void Push_SetBadge(int badgeCount)
        {
            try
            {
                // skip if app is in the background
                if (GartetroApplication.Current.ApplicationEvents.IsAppInBackground == false)
                {
                    _shared.Push_SetBadge(badgeCount);
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Parses the JSON payload into a local notification model and hands it to
        /// NotificationUtility; a parse or send failure is only tracked.
        /// </summary>
        [Export("push_sendLocalPush")]
        [JavascriptInterface]
        [JSParameter("data", "local push object", true)]
        public void Push_SendLocalPush(string data)
        {
            try
            {
                Android.Util.Log.Debug("Gartetro", "JS LocalePush");

                var message = JsonConvert.DeserializeObject<LocalPushNotificationMessageModel>(data);

                NotificationUtility.SendLocalPush(message);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        #endregion
        #region "Scanner Methods"
        /// <summary>
        /// Opens a barcode scanner and answers later through scanner.scanBarcode with status
        /// "scanned", "cancelled", "failed" or "invalid_formats". The formats argument is either a
        /// JSON array or a single format name: '["QR_CODE","EAN_13"]' gives two entries, while
        /// "QR_CODE" gives one. A blank argument answers invalid_formats without opening a scanner.
        /// </summary>
        [Export("scanner_scanBarcode")]
        [JavascriptInterface]
        [JSParameter("formats", "format string array", false)]
        public void Scanner_ScanBarcode(string formats)
        {
            if (!string.IsNullOrWhiteSpace(formats))
            {
                try
                {
                    List<string> toScan = new List<string>();
                    if (formats.StartsWith("["))
                    {
                        toScan.AddRange(JsonConvert.DeserializeObject<IEnumerable<string>>(formats));
                    }
                    else
                    {
                        toScan.Add(formats);
                    }

                    // ZXing's Forms platform layer is initialised before the scanner page is
                    // created.
                    ZXing.Net.Mobile.Forms.Android.Platform.Init();

                    var scanPage = ScannerUtility.CreateBarcodeScanner(toScan);

                    // Cancel and failure payloads are fixed JSON with no user text, so they go
                    // into the quoted literal without extra escaping.
                    scanPage.OnCancelled += (s, e) =>
                    {
                        BarcodeScanResultModel result = new BarcodeScanResultModel(false)
                        {
                            Status = "cancelled"
                        };
                        InvokeJS($"{_shared.CallbackName}.scanner.scanBarcode('{JsonConvert.SerializeObject(result)}')");
                    };

                    scanPage.OnScanResult += (s, result) =>
                    {
                        BarcodeScanResultModel model = new BarcodeScanResultModel(true)
                        {
                            Status = "scanned",
                            Result = result.Text
                        };
                        // The scanned text can contain anything, so backslashes are doubled first
                        // and single quotes escaped second; reversing the order would double the
                        // backslashes added for the quotes. Example: text it's gives JSON
                        // containing it's, which becomes it\'s inside the quoted literal.
                        var json = JsonConvert.SerializeObject(model).Replace("\\", "\\\\").Replace("'", "\\'");
                        InvokeJS($"{_shared.CallbackName}.scanner.scanBarcode('{json}')");
                    };

                    // Showing the page returns at once; results arrive later through the two
                    // handlers above.
                    scanPage.Show();


                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    BarcodeScanResultModel result = new BarcodeScanResultModel(false)
                    {
                        Status = "failed"
                    };
                    InvokeJS($"{_shared.CallbackName}.scanner.scanBarcode('{JsonConvert.SerializeObject(result)}')");
                }
            }
            else
            {
                BarcodeScanResultModel results = new BarcodeScanResultModel(false)
                {
                    Status = "invalid_formats"
                };
                InvokeJS($"{_shared.CallbackName}.scanner.scanBarcode('{JsonConvert.SerializeObject(results)}')");
            }
        }
        #endregion
        #region "Visual"
        /// <summary>
        /// Expects a JSON object with background and text hex colours; it is parsed and forwarded
        /// to the application-wide status bar event, and errors are only tracked.
        /// </summary>
        [Export("visual_changeStatusBar")]
        [JavascriptInterface]
        [JSParameter("background", "hex string", true)]
        [JSParameter("text", "hex string", true)]
        public void Visual_ChangeStatusBar(string model)
        {
            try
            {
                StatusBarColorsModel modelData = JsonConvert.DeserializeObject<StatusBarColorsModel>(model);
                GartetroApplication.Current.ApplicationEvents.ChangeStatusBarColor(modelData);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        #endregion

        #region "Clipboard"
        /// <summary>
        /// async void: the clipboard write completes after the JavaScript call has returned, and no
        /// result is reported back to the page.
        /// </summary>
        [Export("clipboard_copyStringToClipboard")]
        [JavascriptInterface]
        [JSParameter("text", "string", true)]
        public async void Clipboard_CopyStringToClipboard(string text)
        {
            await Clipboard.SetTextAsync(text);
        }
        #endregion

        #region "Browser"
        /// <summary>
        /// Parses the text as a URI and starts an ACTION_VIEW intent so the system chooses an app
        /// for it. Nothing is awaited, so the body runs synchronously.
        /// </summary>
        [Export("browser_openlink")]
        [JavascriptInterface]
        [JSParameter("text", "string", true)]
        public async void Browser_OpenLink(string text)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse(text);
            Intent intent = new Intent(Intent.ActionView, uri);
            GetMainActivity()!.StartActivity(intent);
        }
        #endregion
        #region "Facebook"
        /// <summary>
        /// Adapts three .NET delegates to Facebook's Java IFacebookCallback interface; it extends
        /// Java.Lang.Object so the SDK can hold it as a Java object.
        /// </summary>
        internal class ShareCallback : Java.Lang.Object, IFacebookCallback
        {
            private readonly System.Action<Java.Lang.Object> _onSuccess;
            private readonly System.Action _onCancel;
            private readonly System.Action<FacebookException> _onError;

            public ShareCallback(System.Action<Java.Lang.Object> onSuccess, System.Action onCancel, System.Action<FacebookException> onError)
            {
                _onSuccess = onSuccess;
                _onCancel = onCancel;
                _onError = onError;
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                _onSuccess(result);
            }

            public void OnCancel()
            {
                _onCancel();
            }

            public void OnError(FacebookException error)
            {
                _onError(error);
            }
        }

        /// <summary>
        /// Shares a link with an optional quote through Facebook's native share dialog. When
        /// sharing is turned off in configuration, or the payload is blank, the method returns
        /// without any callback to the page.
        /// </summary>
        [Export("sharing_shareOnFacebook")]
        [JavascriptInterface]
        [JSParameter("url", "string", true)]
        [JSParameter("quote", "string", false)]
        public void Sharing_ShareOnFacebook(string model)
        {
            if (GartetroApplication.Current.ConfigurationInfo.FacebookSharingEnabled == false)
            {
                return;
            }

            try
            {
                if (string.IsNullOrWhiteSpace(model))
                {
                    return;
                }

                FacebookShareModel facebookShareModel = JsonConvert.DeserializeObject<FacebookShareModel>(model);

                GartetroMainActivity activity = GetMainActivity()!;

                ShareDialog shareDialog = new ShareDialog(activity);

                // Each outcome sends a fixed status object (success, cancelled or failed) to
                // sharing.shareOnFacebook; the SDK's result and exception are not forwarded.
                _shareCallback = new ShareCallback(
                    (r) => { InvokeJS($"{_shared.CallbackName}.sharing.shareOnFacebook('{JsonConvert.SerializeObject(new { status = "success" })}')"); },
                    () => { InvokeJS($"{_shared.CallbackName}.sharing.shareOnFacebook('{JsonConvert.SerializeObject(new { status = "cancelled" })}')"); },
                    (e) => { InvokeJS($"{_shared.CallbackName}.sharing.shareOnFacebook('{JsonConvert.SerializeObject(new { status = "failed" })}')"); }
                    );
                // The callback is registered on the activity's FacebookCallbackManager, which is
                // where the dialog's outcome is delivered.
                shareDialog.RegisterCallback(activity.FacebookCallbackManager, _shareCallback);

                ShareLinkContent content = new ShareLinkContent.Builder()
                    .SetContentUrl(Android.Net.Uri.Parse(facebookShareModel.Url))
                    .SetQuote(facebookShareModel.Quote)
                    .Build();

                // When CanShow is false, no dialog appears and the page gets no callback.
                if (shareDialog.CanShow(content))
                {
                    shareDialog.Show(content, ShareDialog.Mode.Native);
                }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }
        #endregion
    }
}
