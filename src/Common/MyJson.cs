/*
 * Passes JSON through Newtonsoft's JsonConvert with its default settings for names and types.
 */
using Newtonsoft.Json;

namespace Privonex.Startup.Common
{
    /// <summary>
    /// JSON 序列化
    /// </summary>
    public static class MyJson
    {
        public static T Deserialize<T>(string aJson)
        {
            return JsonConvert.DeserializeObject<T>(aJson);
        }

        public static string SerializeObject(object aObject)
        {
            return JsonConvert.SerializeObject(aObject);
        }
    }
}
