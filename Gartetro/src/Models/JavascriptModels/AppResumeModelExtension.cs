/*
 * Serializes an AppResumeModel to a JSON string with Newtonsoft.Json, writing property names in
 * camel case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Gartetro.Models.JavascriptModels
{
    public static class AppResumeModelExtension
    {
        public static string ToJson(this AppResumeModel model)
        {
            return JsonConvert.SerializeObject(model, new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }
    }
}
