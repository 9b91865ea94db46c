using Gartetro.Models.JavascriptModels.Biometric;

namespace Gartetro.Droid.Core.Biometric
{
    /// <summary>
    /// How a biometric prompt ended: Success, Cancelled by the person, or Error with one of the
    /// BiometricErrorCodes and the prompt's message.
    /// </summary>
    public class BiometricAuthenticatorResult
    {
        public BiometricStatus Status { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}
