/*
 * Forwards each call to Newtonsoft's static JsonConvert methods; only PopulateObject builds its
 * own settings.
 */
using Newtonsoft.Json;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// IJsonConverter over Newtonsoft.Json with its default settings.
    /// </summary>
    public class JsonDotNetConverter : IJsonConverter
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public void PopulateObject(object target, string json, bool replace)
        {
            var settings = new JsonSerializerSettings();
            // Replace makes the serializer build new collections and objects, while Auto reuses
            // those target already holds, so items are added to existing lists.
            settings.ObjectCreationHandling = replace ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto;
            JsonConvert.PopulateObject(json, target, settings);
        }
    }
}
