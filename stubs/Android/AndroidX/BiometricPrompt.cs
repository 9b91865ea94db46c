// Stand-in for AndroidX Biometric's BiometricPrompt (AndroidX.Biometric): the system dialog that
// asks the person for a fingerprint or face. Authenticate shows it (the device reports it); what the
// person does comes from the host (Android.Host.Phone.AnswerBiometricPrompt) and reaches the
// callback on the main thread: a pass closes it with success, a failed read leaves it open, the
// negative button or an error closes it with that error.
using Android.App;

namespace AndroidX.Biometric
{
    public class BiometricPrompt : Java.Lang.Object
    {
        public const int ErrorHwUnavailable = 1;
        public const int ErrorCanceled = 5;
        public const int ErrorLockout = 7;
        public const int ErrorLockoutPermanent = 9;
        public const int ErrorUserCanceled = 10;
        public const int ErrorNoBiometrics = 11;
        public const int ErrorHwNotPresent = 12;
        public const int ErrorNegativeButton = 13;
        public const int ErrorNoDeviceCredential = 14;
        public const int ErrorSecurityUpdateRequired = 15;

        private readonly Activity _activity;
        private readonly AuthenticationCallback _callback;

        public BiometricPrompt(Activity activity, AuthenticationCallback callback)
        {
            _activity = activity;
            _callback = callback;
        }

        /// <summary>Shows the prompt; call it on the main thread.</summary>
        public void Authenticate(PromptInfo info)
        {
            Android.Host.Phone.ShowBiometricPrompt(info.Title, info.NegativeButtonText, _callback);
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result)
            {
            }

            public virtual void OnAuthenticationFailed()
            {
            }

            public virtual void OnAuthenticationError(int errorCode, string errString)
            {
            }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            public const int AuthenticationResultTypeBiometric = 2;

            internal AuthenticationResult(int authenticationType)
            {
                AuthenticationType = authenticationType;
            }

            public int AuthenticationType { get; }
        }

        public class PromptInfo : Java.Lang.Object
        {
            internal string Title { get; set; }

            internal string NegativeButtonText { get; set; }

            public class Builder : Java.Lang.Object
            {
                private readonly PromptInfo _info = new PromptInfo();

                public Builder SetTitle(string title)
                {
                    _info.Title = title;
                    return this;
                }

                public Builder SetNegativeButtonText(string negativeButtonText)
                {
                    _info.NegativeButtonText = negativeButtonText;
                    return this;
                }

                public PromptInfo Build() => _info;
            }
        }
    }
}
