/*
 * Chooses the concrete VOReward subclass for each reward JSON object, based on its type and the
 * shape of its value field.
 */
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Rewards;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class RewardConverter : JsonCreationConverter<VOReward>
    {
        /// <summary>
        /// Checks run in order and the first match wins. A Card type with no id in value gives
        /// CardIdReward. A value object with an id gives CardReward. An array value gives
        /// GiftReward, and a Product type gives ProductReward. A string value gives IntReward if it
        /// parses as an integer and StringReward otherwise. Anything else gives a plain VOReward.
        /// For example, value "100" with another type yields IntReward.
        /// </summary>
        protected override VOReward Create(System.Type objectType, JObject jObject)
        {
            if (EnumConverter<RewardType>.Convert(jObject.Value<string>("type"), true) == RewardType.Card && !FieldExists("id", jObject))
            {
                return new CardIdReward();
            }

            if (FieldExists("id", jObject))
            {
                return new CardReward();
            }

            if (jObject["value"] is JArray)
            {
                return new GiftReward();
            }

            if (EnumConverter<RewardType>.Convert(jObject.Value<string>("type"), true) == RewardType.Product)
            {
                return new ProductReward();
            }

            if (jObject["value"] is JValue)
            {
                var value = (JValue)jObject["value"];
                if (value.Value.GetType() == typeof(string))
                {
                    int t = 0;
                    bool success = int.TryParse((string)value.Value, out t);
                    if (success)
                    {
                        return new IntReward();
                    }
                    return new StringReward();
                }
            }
            return new VOReward();
        }

        /// <summary>
        /// Looks inside value only when it is a JSON object, so string, number and array values
        /// never report a field.
        /// </summary>
        private bool FieldExists(string fieldName, JObject jObject)
        {
            var token = jObject["value"];
            if (!(token is JObject))
            {
                return false;
            }

            return token[fieldName] != null;
        }

        private bool ValueType(System.Type type, JObject jObject)
        {
            return jObject["value"].Value<string>() != null;
        }
    }
}
