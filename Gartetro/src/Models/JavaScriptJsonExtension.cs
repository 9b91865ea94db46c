using Gartetro.Models.JavascriptModels;
using Gartetro.Models.JavascriptModels.Biometric;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Gartetro.Models
{
    /// <summary>
    /// The camel-case JSON that the page gets, and its form for a single-quoted JavaScript string
    /// such as NativeBridgeCallback.push.newPushToken('...').
    /// </summary>
    public static class JavaScriptJsonExtension
    {
        public static string ToJson(this PushTokenModel model) => Serialize(model);

        public static string ToJson(this BiometricResultModel model) => Serialize(model);

        public static string ToJavaScriptSafeJson(this PushTokenModel model) => ToJavaScriptSafe(model.ToJson());

        public static string ToJavaScriptSafeJson(this PushNotificationMessageModel model) => ToJavaScriptSafe(model.ToJson());

        public static string ToJavaScriptSafeJson(this AppResumeModel model) => ToJavaScriptSafe(model.ToJson());

        /// <summary>
        /// Escapes backslashes and single quotes, so the string literal reads back as the same JSON.
        /// </summary>
        public static string ToJavaScriptSafe(string json) => json.Replace("\\", "\\\\").Replace("'", "\\'");

        static string Serialize(object model)
        {
            return JsonConvert.SerializeObject(model, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
        }
    }
}
