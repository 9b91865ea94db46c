/*
 * Wraps Firebase Cloud Messaging setup on Android: fetching the device token, building a
 * PushTokenModel from the token and the app configuration, removing the token, and checking Google
 * Play Services. Every method catches its own exceptions, so callers get a default result instead
 * of an error. Failures are reported to crash tracking, except in RemoveFCM, which drops them
 * silently.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Common;
using Android.Util;
using Firebase;
using Firebase.Messaging;
using Microsoft.AppCenter.Crashes;
using Gartetro.Core.Interfaces;
using Gartetro.Models;
using Gartetro.Utils;
using DEVICE = Android.OS.Build;
using Plugin.Settings;
using Android.Gms.Extensions;

namespace Gartetro.Droid.Utils
{
    public class FCMUtility
    {
        public FCMUtility()
        {
        }

        public static async Task RegisterForPushNotifications(GartetroMainActivity activity)
        {
            try
            {
                // When the first request yields no token, Firebase is initialized with the
                // activity and the token is requested once more. That second result is only
                // logged.
                var androidToken = await FirebaseMessaging.Instance.GetToken();

                if (androidToken == null)
                {
                    FirebaseApp.InitializeApp(activity);
                    var token = await FirebaseMessaging.Instance.GetToken();
                    Log.Debug(">>>", $"InstanceID token: {token}");
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        public static PushTokenModel GetFCMPushTokenModel()
        {
            var pushTokenModel = new PushTokenModel();
            try
            {
                // Blocks the caller until the token task completes. If any step throws, fields
                // already assigned keep their values and the rest stay at their defaults, so a
                // partly filled model is returned.
                pushTokenModel.PushToken = FirebaseMessaging.Instance.GetToken().GetAwaiter().GetResult().ToString();
                pushTokenModel.ProviderIdentifier = GartetroApplication.Current.ConfigurationInfo.ProviderReference;
                pushTokenModel.Provider = GartetroApplication.Current.ConfigurationInfo.PushProviderType;
                pushTokenModel.NotificationFeatures = AppUtility.AppInfo.NotificationFeatures;
                pushTokenModel.AppIdentifier = Android.App.Application.Context.PackageName;
                pushTokenModel.PushTokenType = AppUtility.AppInfo.PushTokenType;
                pushTokenModel.OperatingSystem = NativeAppOS.Android;
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
            return pushTokenModel;
        }
        public static void RemoveFCM()
        {
            // Any failure in this block is swallowed without reporting, so removal is best effort.
            try
            {
                // Try to remove the push token
                if (FirebaseMessaging.Instance != null &&
                    !string.IsNullOrWhiteSpace(FirebaseMessaging.Instance.GetToken().ToString()))
                {
                    FirebaseMessaging.Instance.DeleteToken();

                }

                // Unregister the instance
                if (FirebaseApp.Instance != null)
                {
                    FirebaseApp.Instance.UnregisterFromRuntime();
                }
            }
            catch { }
        }
        public static bool IsPlayServicesAvailable(GartetroMainActivity activity)
        {
            var result = false;
            try
            {
                int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(activity);
                // Only Success yields true. A user-resolvable error is reported with its error
                // string, and other codes just give false.
                if (resultCode != ConnectionResult.Success)
                {
                    if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    {
                        var exc = new System.Exception(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                        Crashes.TrackError(exc);
                    }

                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
            return result;
        }
    }
}
