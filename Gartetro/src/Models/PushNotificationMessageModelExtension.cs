/*
 * Serializes a PushNotificationMessageModel to a JSON string with Newtonsoft.Json, writing
 * property names in camel case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Gartetro.Models
{
    public static class PushNotificationMessageModelExtension
    {
        public static string ToJson(this PushNotificationMessageModel model)
        {
            return JsonConvert.SerializeObject(model, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
    }
}
