using System.Collections.Generic;

namespace Gartetro.Models.JavascriptModels.Biometric
{
    /// <summary>
    /// The page's user, whose PIN is kept apart from every other user's.
    /// </summary>
    public class BiometricRequestModel
    {
        public string UserToken { get; set; }
    }

    public class BiometricSavePinRequestModel : BiometricRequestModel
    {
        public string PinCode { get; set; }
    }

    /// <summary>
    /// ErrorCode is one of BiometricErrorCodes.
    /// </summary>
    public class BiometricResultModel
    {
        public BiometricStatus Status { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class BiometricStatusResultModel : BiometricResultModel
    {
        /// <summary>
        /// The kinds of biometric the device offers, e.g. FINGERPRINT.
        /// </summary>
        public List<string> Types { get; set; }
    }

    public class BiometricPinResultModel : BiometricResultModel
    {
        public string PinCode { get; set; }
    }
}
