using System;
using System.Threading.Tasks;
using Android.App;
using AndroidX.Biometric;
using Microsoft.AppCenter.Crashes;
using Gartetro.Models.JavascriptModels.Biometric;
using Xamarin.Essentials;

namespace Gartetro.Droid.Core.Biometric
{
    /// <summary>
    /// Asks the person for a strong biometric and keeps each user's PIN in secure storage, under a
    /// key per user token. The caller shows the prompt before reading or writing a PIN.
    /// </summary>
    public class BiometricAuthenticator
    {
        private const string PinKeyPrefix = "biometric_pin_";

        /// <summary>
        /// A BiometricManager code: BiometricSuccess when a biometric can be used, else the reason
        /// it can't.
        /// </summary>
        public int CanAuthenticate()
        {
            return BiometricManager.From(Application.Context).CanAuthenticate(BiometricManager.Authenticators.BiometricStrong);
        }

        /// <summary>
        /// Shows the biometric prompt on the main thread. The task completes when the prompt
        /// closes: Success, Cancelled (negative button or dismissed) or Error. A finger that is not
        /// recognised leaves the prompt open for another try.
        /// </summary>
        public Task<BiometricAuthenticatorResult> GetBiometricAuthentication(Activity activity, string userToken, string title)
        {
            var completion = new TaskCompletionSource<BiometricAuthenticatorResult>(TaskCreationOptions.RunContinuationsAsynchronously);

            activity.RunOnUiThread(() =>
            {
                try
                {
                    var promptInfo = new BiometricPrompt.PromptInfo.Builder()
                        .SetTitle(title)
                        .SetNegativeButtonText("Cancel")
                        .Build();

                    var prompt = new BiometricPrompt(activity, new AuthenticationCallback(completion));
                    prompt.Authenticate(promptInfo);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    completion.TrySetResult(new BiometricAuthenticatorResult
                    {
                        Status = BiometricStatus.Error,
                        ErrorCode = BiometricErrorCodes.BiometricUnknownError,
                        ErrorMessage = ex.Message
                    });
                }
            });

            return completion.Task;
        }

        public async Task<bool> IsPinStoredAsync(string userToken)
        {
            var pin = await GetStoredPinAsync(userToken).ConfigureAwait(false);
            return !string.IsNullOrEmpty(pin);
        }

        public Task<string> GetStoredPinAsync(string userToken)
        {
            return SecureStorage.GetAsync(GetPinKey(userToken));
        }

        /// <summary>
        /// False when secure storage refuses the PIN; the cause is reported.
        /// </summary>
        public async Task<bool> SetStoredPinAsync(string userToken, string pin)
        {
            try
            {
                await SecureStorage.SetAsync(GetPinKey(userToken), pin).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// True when a PIN was stored for the user and is now removed.
        /// </summary>
        public bool ClearStoredPin(string userToken)
        {
            return SecureStorage.Remove(GetPinKey(userToken));
        }

        private static string GetPinKey(string userToken)
        {
            return PinKeyPrefix + userToken;
        }

        private class AuthenticationCallback : BiometricPrompt.AuthenticationCallback
        {
            private readonly TaskCompletionSource<BiometricAuthenticatorResult> _completion;

            public AuthenticationCallback(TaskCompletionSource<BiometricAuthenticatorResult> completion)
            {
                _completion = completion;
            }

            public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
            {
                _completion.TrySetResult(new BiometricAuthenticatorResult { Status = BiometricStatus.Success });
            }

            public override void OnAuthenticationError(int errorCode, string errString)
            {
                var result = new BiometricAuthenticatorResult { ErrorMessage = errString };

                switch (errorCode)
                {
                    case BiometricPrompt.ErrorNegativeButton:
                    case BiometricPrompt.ErrorUserCanceled:
                    case BiometricPrompt.ErrorCanceled:
                        result.Status = BiometricStatus.Cancelled;
                        break;
                    case BiometricPrompt.ErrorLockout:
                    case BiometricPrompt.ErrorLockoutPermanent:
                        result.Status = BiometricStatus.Error;
                        result.ErrorCode = BiometricErrorCodes.BiometricAuthenticationFailed;
                        break;
                    case BiometricPrompt.ErrorHwUnavailable:
                    case BiometricPrompt.ErrorHwNotPresent:
                    case BiometricPrompt.ErrorNoBiometrics:
                    case BiometricPrompt.ErrorNoDeviceCredential:
                    case BiometricPrompt.ErrorSecurityUpdateRequired:
                        result.Status = BiometricStatus.Error;
                        result.ErrorCode = BiometricErrorCodes.BiometricNotAvailable;
                        break;
                    default:
                        result.Status = BiometricStatus.Error;
                        result.ErrorCode = BiometricErrorCodes.BiometricUnknownError;
                        break;
                }

                _completion.TrySetResult(result);
            }
        }
    }
}
