/*
 * Payment reply whose Data setter turns a JSON object that has an id into a VOCard. When the
 * assigned value is a JToken containing id, it is serialized back to compact JSON, populated into
 * a new VOCard through the remote converter, and exposed as NewCard. Any other value is only
 * stored and leaves NewCard unchanged.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Cards.Payment
{
    public class BuyCardResponse : PaymentResponse
    {
        private object _data = null;
        public object Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                if (value is JToken)
                {
                    JToken token = value as JToken;
                    if (token["id"] != null)
                    {
                        VOCard card = new VOCard();
                        var json = token.ToString(Formatting.None);
                        RemoteServices.Converter.PopulateObject(card, json, true);
                        NewCard = card;
                    }
                }
            }
        }

        public VOCard NewCard { get; set; }
    }
}
