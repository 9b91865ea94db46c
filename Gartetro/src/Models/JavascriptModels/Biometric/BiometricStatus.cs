/*
 * Biometric operation states; the attached converter writes each one as its EnumMember string in
 * JSON, so Stored is written as "STORED" rather than as the number 2.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gartetro.Models.JavascriptModels.Biometric
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BiometricStatus
    {
        [EnumMember(Value = "ERROR")] Error,
        [EnumMember(Value = "AVAILABLE")] Available,
        [EnumMember(Value = "STORED")] Stored,
        [EnumMember(Value = "SUCCESS")] Success,
        [EnumMember(Value = "CANCELLED")] Cancelled
    }
}
