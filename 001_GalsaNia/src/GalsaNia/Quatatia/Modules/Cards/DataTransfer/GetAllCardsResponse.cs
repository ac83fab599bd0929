/*
 * Reads card data from JSON token by token instead of through default property mapping.
 * GetAllCardsResponseConverter walks a whole response and collects each object found inside an
 * array as a VOCard. VOCardConverter reads one card object. Both map known property names to typed
 * VOCard fields, parse numeric strings with int.Parse, treat the text 1 as true, and keep other
 * values in CardInfoToken under their property name. Their Create overrides only return empty
 * instances; ReadJson builds each result itself.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Core.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
    /// <summary>
    /// Holds the cards read by GetAllCardsResponseConverter. Cards stays null when the JSON
    /// contains no array.
    /// </summary>
    [Serializable]
    public class GetAllCardsResponse
    {
        public List<VOCard> Cards { get; set; }
    }

    public class GetAllCardsResponseConverter : JsonCreationConverter<GetAllCardsResponse>
    {
        /// <summary>
        /// Only supplies an empty instance. The overridden ReadJson below builds the response
        /// itself and never calls this.
        /// </summary>
        protected override GetAllCardsResponse Create(Type objectType, JObject jObject)
        {
            GetAllCardsResponse response = new GetAllCardsResponse();
            return response;
        }

        /// <summary>
        /// Walks the tokens once using three flags. For {"cards":[{"id":"5","type":"animal"}]}:
        /// StartArray creates the list, StartObject starts a card, and the two strings set Id to 5
        /// and set type through ConvertToCardType. EndObject then adds the card, EndArray sets
        /// isFinal, and the outer EndObject ends the loop.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            GetAllCardsResponse response = new GetAllCardsResponse();
            // Starting with a card gives string values that appear before any array somewhere to
            // go. That first card is never added to the list.
            VOCard card = new VOCard();
            string memberName = string.Empty;
            // isArray holds between an array's start and end. inCard holds while a card object
            // inside that array is open. isFinal is set once an array has ended, so the next
            // object end stops reading.
            bool isArray = false, isFinal = false, inCard = false;
            
            while (reader.Read())
            {
                // Tokens with a value are property names and scalars. JSON nulls and structural
                // tokens go to the else branch, and nulls are ignored there, leaving the field at
                // its default.
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {                        
                        // The name is kept until the next property name and decides where the
                        // following value goes.
                        memberName = reader.Value.ToString();
                    }

                    // Only string tokens are mapped here. Integer, float and boolean values fall
                    // past this branch and are dropped, so this converter expects every field as a
                    // JSON string.
                    if(reader.TokenType == JsonToken.String)
                    {
                        if(memberName == "id")
                        {
                            // int.Parse throws FormatException for a non-numeric string, and that
                            // ends the whole read. Every numeric field below behaves the same way.
                            card.Id = int.Parse(reader.Value.ToString());
                            continue;
                        }
                                                
                        if(memberName == "name")
                        {
                            card.name = reader.Value.ToString();
                            continue;
                        }

                        if(memberName == "type")
                        {
                            // ConvertToCardType capitalises each underscore-separated part before
                            // the enum lookup.
                            card.type = CardUtils.ConvertToCardType(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "placement_xp")
                        {
                            card.placement_xp = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "exclude_terrain_type")
                        {
                            card.exclude_terrain_type = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "category")
                        {
                            card.category = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "rarity")
                        {
                            // An empty rarity string becomes Common without going through the
                            // converter.
                            card.rarity = reader.Value.ToString() != string.Empty ? CardUtils.ConvertToRarity(reader.Value.ToString()) : CardRarity.Common;
                            continue;
                        }
                        
                        if(memberName == "stack_size")
                        {
                            card.stack_size = int.Parse(reader.Value.ToString());

                            continue;
                        }
                        
                        if(memberName == "unique")
                        {
                            // Only the exact text 1 counts as true. Any other text, including
                            // true, gives false.
                            card.unique = reader.Value.ToString() == "1";
                            continue;
                        }

                        if(memberName == "in_shop")
                        {
                            card.in_shop = reader.Value.ToString() == "1";
                            continue;
                        }

                        if(memberName == "in_trade")
                        {
                            card.in_trade = reader.Value.ToString() == "1";
                            continue;
                        }
                        
                        if(memberName == "price_id")
                        {
                            card.price_id = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "currency")
                        {
                            card.Currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
                            continue;
                        }
                        
                        if(memberName == "price")
                        {
                            card.price = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "level")
                        {
                            card.level = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "normalized")
                        {
                            card.normalized = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "xp_count")
                        {
                            card.xp_count = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "count")
                        {
                            card.count = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if(memberName == "last_action")
                        {
                            card.last_action = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        // Any other string member is kept as a JValue in CardInfoToken. A repeated
                        // name overwrites the earlier value.
                        JToken distinct = (new JValue(reader.Value));

                        card.CardInfoToken[memberName] = distinct;
                    }
                    
                }
                else
                {
                    // A value nested inside a card is kept whole in CardInfoToken under its
                    // property name.
                    if (inCard && (reader.TokenType == JsonToken.StartArray || reader.TokenType == JsonToken.StartObject))
                    {
                        // ReadFrom consumes the whole nested value up to its matching end token,
                        // so an inner object end never reaches the check that closes the card.
                        card.CardInfoToken[memberName] = JToken.ReadFrom(reader);
                        continue;
                    }

                    // Any other array start replaces Cards with a new empty list.
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        response.Cards = new List<VOCard>();
                        isArray = true;
                    }

                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        isArray = false;
                        // Ending an array does not stop reading by itself; the object end that
                        // follows it does.
                        isFinal = true;
                    }
                   
                    if (reader.TokenType == JsonToken.StartObject && isArray)
                    {
                        // A fresh instance for each object stops fields of the previous card from
                        // carrying over.
                        card = new VOCard();
                        card.built = null;
                        inCard = true;
                    }
                    
                    // An object end inside the array closes and adds the current card.
                    if (reader.TokenType == JsonToken.EndObject && isArray)
                    {
                        // A card is added only at its own object end, so a card cut off before
                        // that token is not added.
                        response.Cards.Add(card);
                        inCard = false;
                    }

                    // After an array has ended, the next object end, normally the one enclosing
                    // the array, ends the loop. Without it, reading stops only when the reader
                    // runs out of tokens.
                    if (reader.TokenType == JsonToken.EndObject && isFinal)
                    {
                        break;
                    }
                }
            }
            
            return response;
        }
    }

    /// <summary>
    /// Reads a single card object. Each known field is accepted as a string or an integer, and the
    /// three flags also as booleans.
    /// </summary>
    public class VOCardConverter : JsonCreationConverter<VOCard>
    {
        /// <summary>
        /// Not used by ReadJson, which creates its own card.
        /// </summary>
        protected override VOCard Create(Type objectType, JObject jObject)
        {
            VOCard card = new VOCard();
            return card;
        }

        /// <summary>
        /// Json.NET passes the reader positioned on the card's opening brace, so the first Read
        /// moves inside the card. Example: for {"id":7,"unique":true,"parts":"3","extra":{"a":1}},
        /// Id becomes 7 and unique becomes true. parts becomes 3 and is also copied into
        /// CardInfoToken. extra is stored whole in CardInfoToken.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            VOCard card = new VOCard();
            string memberName = string.Empty;
            
            // The loop ends at the card's own EndObject; nested objects and arrays are read whole.
            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {                        
                        memberName = reader.Value.ToString();
                    }

                    // The string branch mirrors the response converter and additionally reads
                    // max_stock_amount.
                    if(reader.TokenType == JsonToken.String)
                    {
                        if (memberName == "id")
                        {
                            card.Id = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "name")
                        {
                            card.name = reader.Value.ToString();
                            continue;
                        }

                        if (memberName == "type")
                        {
                            card.type = CardUtils.ConvertToCardType(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "placement_xp")
                        {
                            card.placement_xp = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "exclude_terrain_type")
                        {
                            card.exclude_terrain_type = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "category")
                        {
                            card.category = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "rarity")
                        {
                            card.rarity = reader.Value.ToString() != string.Empty ? CardUtils.ConvertToRarity(reader.Value.ToString()) : CardRarity.Common;
                            continue;
                        }

                        if (memberName == "stack_size")
                        {
                            card.stack_size = int.Parse(reader.Value.ToString());

                            continue;
                        }

                        if (memberName == "max_stock_amount")
                        {
                            card.max_stock_amount = int.Parse(reader.Value.ToString());

                            continue;
                        }

                        if (memberName == "unique")
                        {
                            card.unique = reader.Value.ToString() == "1";
                            continue;
                        }

                        if (memberName == "in_shop")
                        {
                            card.in_shop = reader.Value.ToString() == "1";
                            continue;
                        }

                        if (memberName == "in_trade")
                        {
                            card.in_trade = reader.Value.ToString() == "1";
                            continue;
                        }

                        if (memberName == "price_id")
                        {
                            card.price_id = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "currency")
                        {
                            card.Currency = EnumConverter<Currency>.Convert(reader.Value.ToString(), true);
                            continue;
                        }

                        if (memberName == "price")
                        {
                            card.price = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "level")
                        {
                            card.level = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "normalized")
                        {
                            card.normalized = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "count")
                        {
                            card.count = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "last_action")
                        {
                            card.last_action = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "xp_count")
                        {
                            card.xp_count = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        // There is no continue after this store. A string parts or redeem_card_id
                        // value therefore also lands in CardInfoToken before the checks below
                        // parse it.
                        JToken distinct = (new JValue(reader.Value));

                        card.CardInfoToken[memberName] = distinct;
                    }
                    else if(reader.TokenType == JsonToken.Integer)
                    {
                        // id, placement_xp and the other numeric fields accept plain integers here
                        // as well as strings.
                        if (memberName == "id")
                        {
                            card.Id = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        if (memberName == "placement_xp")
                        {
                            card.placement_xp = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "exclude_terrain_type")
                        {
                            card.exclude_terrain_type = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "category")
                        {
                            card.category = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if (memberName == "stack_size")
                        {
                            card.stack_size = int.Parse(reader.Value.ToString());
                            continue;
                        }
                        
                        if (memberName == "price_id")
                        {
                            card.price_id = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "price")
                        {
                            card.price = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "level")
                        {
                            card.level = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "normalized")
                        {
                            card.normalized = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "count")
                        {
                            card.count = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "last_action")
                        {
                            card.last_action = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "xp_count")
                        {
                            card.xp_count = int.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "unique")
                        {
                            // A flag given as an integer is true only when it is exactly 1.
                            card.unique = int.Parse(reader.Value.ToString()) == 1;
                            continue;
                        }

                        if (memberName == "in_shop")
                        {
                            card.in_shop = int.Parse(reader.Value.ToString()) == 1;
                            continue;
                        }

                        if (memberName == "in_trade")
                        {
                            card.in_trade = int.Parse(reader.Value.ToString()) == 1;
                            continue;
                        }

                        // As in the string branch, an unmatched integer is stored here and then,
                        // with no continue, reaches the parts and redeem_card_id checks.
                        JToken distinct = (new JValue(reader.Value));

                        card.CardInfoToken[memberName] = distinct;
                    }
                    else if (reader.TokenType == JsonToken.Boolean)
                    {
                        if(memberName == "unique")
                        {
                            card.unique = bool.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "in_shop")
                        {
                            card.in_shop = bool.Parse(reader.Value.ToString());
                            continue;
                        }

                        if (memberName == "in_trade")
                        {
                            card.in_trade = bool.Parse(reader.Value.ToString());
                            continue;
                        }
                    }

                    // This check also runs for the property-name token itself, which resets parts
                    // to null before the value is read. A JSON null then leaves it null, and a
                    // number or numeric string sets it.
                    if (memberName == "parts")
                    {
                        if (reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.String)
                        {
                            card.parts = int.Parse(reader.Value.ToString());
                        }
                        else
                        {
                            card.parts = null;
                        }
                        continue;
                    }

                    // Handled the same way as parts. GetSearchNameForCard reads this id through
                    // .Value for Part cards.
                    if (memberName == "redeem_card_id")
                    {
                        if (reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.String)
                        {
                            card.redeemCardId = int.Parse(reader.Value.ToString());
                        }
                        else
                        {
                            card.redeemCardId = null;
                        }
                        continue;
                    }
                }
                else
                {
                    // A nested value is stored under the last property name. ReadFrom leaves the
                    // reader on the value's end token, so the loop resumes after it.
                    if (reader.TokenType == JsonToken.StartArray || reader.TokenType == JsonToken.StartObject)
                    {
                        card.CardInfoToken[memberName] = JToken.ReadFrom(reader);
                        continue;
                    }

                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
            }
            
            return card;
        }
    }
}
