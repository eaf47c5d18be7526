/*
 * Wraps Newtonsoft.Json for one type T: serializing skips null members unless another
 * NullValueHandling is passed, and deserializing uses default settings.
 */
using Newtonsoft.Json;

namespace EvraRix.Business
{
    public class JsonHelper<T>
    {
        public static string ObjectToJson(T senderObject, NullValueHandling handling = NullValueHandling.Ignore)
        {
            var settings = new JsonSerializerSettings { NullValueHandling = handling };
            return JsonConvert.SerializeObject(senderObject, settings);
        }

        public static T JsonToObject(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
