// Stand-in for AndroidX Biometric's BiometricManager (AndroidX.Biometric): whether the person can
// authenticate with a biometric on this device. The answer is the device's state, set by the host
// (Android.Host.Phone.BiometricStatus); the codes are the library's own.
using Android.Content;

namespace AndroidX.Biometric
{
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;
        public const int BiometricErrorHwUnavailable = 1;
        public const int BiometricErrorNoneEnrolled = 11;
        public const int BiometricErrorNoHardware = 12;
        public const int BiometricErrorSecurityUpdateRequired = 15;
        public const int BiometricErrorUnsupported = -2;
        public const int BiometricErrorStatusUnknown = -1;

        private BiometricManager()
        {
        }

        public static BiometricManager From(Context context) => new BiometricManager();

        /// <summary>One of the codes above, for the given Authenticators.</summary>
        public int CanAuthenticate(int authenticators) => Android.Host.Phone.BiometricStatus;

        public static class Authenticators
        {
            public const int BiometricStrong = 0x000F;
        }
    }
}
