/*
 * String error codes for biometric operations: a changed or unavailable biometric, a failed save,
 * failed authentication and an unknown error, all written in upper snake case.
 */
namespace Gartetro.Models.JavascriptModels.Biometric
{
    public static class BiometricErrorCodes
    {
        public const string BiometricChanged = "BIOMETRIC_CHANGED";
        public const string BiometricNotAvailable = "BIOMETRIC_NOT_AVAILABLE";
        public const string BiometricSaveFailed = "BIOMETRIC_SAVE_FAILED";
        public const string BiometricUnknownError = "BIOMETRIC_UNKNOWN_ERROR";
        public const string BiometricAuthenticationFailed = "BIOMETRIC_AUTHENTICATION_FAILED";

    }
}
