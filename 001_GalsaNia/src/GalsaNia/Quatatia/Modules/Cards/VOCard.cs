/*
 * Card value object built from JSON through FromJToken, or restored through the ISerializable
 * constructor from the keys GetObjectData writes. Card infos are kept in a list and found by type,
 * with the first match winning. Price is built lazily from the flat price fields and cached, and
 * user ownership data is merged through UpdateUserHasCardInfos, Update or FullyUpdate. Changing
 * Count publishes a UserCardChangedMessage on the message bus, so any count update reaches
 * subscribers. Cards are equal when their Ids match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Modules.Cards.Messages;
using GalsaNia.Quatatia.Modules.Plants;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

using System.Runtime.Serialization;

namespace GalsaNia.Quatatia.Modules.Cards {

    [JsonObject,Serializable]
    [ JsonConverter( typeof( VOCardConverter ) ) ]
    public partial class VOCard : ISerializable, ICard, ITradable {

        /// <summary>
        /// Any mix of info types; typed lookups return the first match in insertion order.
        /// </summary>
        private List<ICardInfo> _cardInfos = new List<ICardInfo>();

        /// <summary>
        /// Built on the first Price read, or replaced by SetPrice; later edits to the flat price
        /// fields do not rebuild it.
        /// </summary>
        private IPrice _price;

        private bool manually_unlocked;

        /// <summary>
        /// The parameterless constructor sets this to an empty object; the serialization
        /// constructor leaves it null.
        /// </summary>
        public JObject CardInfoToken;

        public VOCard() {
            this.CardInfoToken = new JObject();
        }


        /// <summary>
        /// Keys must match those written by GetObjectData; count, xp_count, built and the texts are
        /// not among them, so a restored card reports Count 0 until ownership data is applied.
        /// </summary>
        public VOCard( SerializationInfo info, StreamingContext ctxt ) {
            Id = info.GetInt32( "Id" );
            this.name = info.GetString( "name" );
            this.type = (CardType)info.GetInt32( "type" );
            this.placement_xp = info.GetInt32( "placement_xp" );
            this.exclude_terrain_type = info.GetInt32( "exclude_terrain_type" );
            this.category = info.GetInt32( "category" );
            this.rarity = (CardRarity?)info.GetValue( "rarity", typeof( CardRarity? ) );
            this.stack_size = info.GetInt32( "stack_size" );
            this.unique = info.GetBoolean( "unique" );
            this.in_shop = info.GetBoolean( "in_shop" );
            this.in_trade = info.GetBoolean( "in_trade" );
            this.price_id = info.GetInt32( "price_id" );
            this.Currency = (Currency)info.GetInt32( "Currency" );
            this.price = info.GetInt32( "price" );
            this.level = info.GetInt32( "level" );
            this.normalized = info.GetInt32( "normalized" );
            this.last_action = (int?)info.GetValue( "last_action", typeof( int? ) );
            this.max_stock_amount = info.GetInt32( "max_stock_amount" );
            this.max_build_amount = info.GetInt32( "max_build_amount" );
            this.ManuallyUnlocked = info.GetBoolean( "manually_unlocked" );
            this._cardInfos = (List<ICardInfo>)info.GetValue( "cardInfos", typeof( List<ICardInfo> ) );
            this.parts = (int?)info.GetValue( "parts", typeof( int? ) );
            this.redeemCardId = (int?)info.GetValue( "redeem_card_id", typeof( int? ) );
        }


        public IEnumerable<T> GetCardInfos<T>() where T : ICardInfo {
            return _cardInfos.OfType<T>();
        }

        public T GetCardInfo<T>() where T : ICardInfo {
            return GetCardInfos<T>().FirstOrDefault();
        }

        /// <summary>
        /// Callers check this before GetCardInfo, which returns null for a missing info type.
        /// </summary>
        public bool HasCardInfo<T>() where T : ICardInfo {
            return GetCardInfos<T>().Any();
        }

        public void AddCardInfo( ICardInfo cardInfo ) {
            _cardInfos.Add( cardInfo );
        }

        public IEnumerable<ICardInfo> GetCardInfos() {
            return _cardInfos;
        }

        public int Id {
            get;
            set;
        }

        public string name {
            get;
            set;
        }

        public CardType type {
            get;
            set;
        }

        public int placement_xp {
            get;
            set;
        }

        public int exclude_terrain_type {
            get;
            set;
        }

        public int category {
            get;
            set;
        }

        public CardRarity? rarity {
            get;
            set;
        }

        public int stack_size {
            get;
            set;
        }

        public int max_stock_amount {
            get;
            set;
        }

        public int max_build_amount {
            get;
            set;
        }

        public bool unique {
            get;
            set;
        }

        public bool in_shop {
            get;
            set;
        }

        public bool in_trade {
            get;
            set;
        }

        public int price_id {
            get;
            set;
        }

        public GalsaNia.Quatatia.Payment.Currency Currency {
            get;
            set;
        }

        public int price {
            get;
            set;
        }

        public int level {
            get;
            set;
        }

        public int normalized {
            get;
            set;
        }

        /// <summary>
        /// count and the nullable fields after it can be written from outside but are read only
        /// through wrappers such as Count and LastAction, which map null to 0.
        /// </summary>
        public int? count {
            private get;
            set;
        }

        public int? last_action {
            private get;
            set;
        }

        public int? xp_count {
            private get;
            set;
        }

        public bool? built {
            private get;
            set;
        }

        public int? parts {
            get;
            set;
        }

        public int? redeemCardId {
            get;
            set;
        }

        private string translation;

        private string description;

        public virtual void GetObjectData( SerializationInfo info, StreamingContext context ) {
            info.AddValue( "Id", Id );
            info.AddValue( "name", name );
            info.AddValue( "type", type );
            info.AddValue( "placement_xp", placement_xp );
            info.AddValue( "exclude_terrain_type", exclude_terrain_type );
            info.AddValue( "category", category );
            info.AddValue( "rarity", rarity );
            info.AddValue( "stack_size", stack_size );
            info.AddValue( "unique", unique );
            info.AddValue( "in_shop", in_shop );
            info.AddValue( "in_trade", in_trade );
            info.AddValue( "price_id", price_id );
            info.AddValue( "Currency", Currency );
            info.AddValue( "price", price );
            info.AddValue( "level", level );
            info.AddValue( "normalized", normalized );
            info.AddValue( "last_action", last_action );
            info.AddValue( "manually_unlocked", ManuallyUnlocked );
            info.AddValue( "cardInfos", _cardInfos );
            info.AddValue( "max_stock_amount", max_stock_amount );
            info.AddValue( "max_build_amount", max_build_amount );
            info.AddValue( "parts", parts );
            info.AddValue( "redeem_card_id", redeemCardId );
        }

        /// <summary>
        /// The rarity, unique, in_shop and in_trade values arrive as strings: an empty rarity
        /// becomes Common, and only "1" counts as true. Ownership fields stay null when absent.
        /// </summary>
        public static VOCard FromJToken( JToken cardData ) {
            return new VOCard() {
                Id = cardData.Value<int>( "id" ),
                price_id = cardData.Value<int>( "price_id" ),
                rarity = cardData.Value<string>( "rarity" ) != string.Empty ? CardUtils.ConvertToRarity( cardData.Value<string>( "rarity" ) ) : CardRarity.Common,
                placement_xp = cardData.Value<int>( "placement_xp" ),
                exclude_terrain_type = cardData.Value<int>( "exclude_terrain_type" ),
                name = cardData.Value<string>( "name" ),
                type = CardUtils.ConvertToCardType( cardData.Value<string>( "type" ) ),
                category = cardData.Value<int>( "category" ),
                stack_size = cardData.Value<int>( "stack_size" ),
                max_stock_amount = cardData.Value<int>( "max_stock_amount" ),
                max_build_amount = cardData.Value<int>( "max_build_amount" ),
                unique = cardData.Value<string>( "unique" ) == "1",
                in_shop = cardData.Value<string>( "in_shop" ) == "1",
                in_trade = cardData.Value<string>( "in_trade" ) == "1",
                Currency = EnumConverter<GalsaNia.Quatatia.Payment.Currency>.Convert( cardData.Value<string>( "currency" ), true ),
                price = cardData.Value<int>( "price" ),
                level = cardData.Value<int>( "level" ),
                normalized = cardData.Value<int>( "normalized" ),
                count = cardData.Value<int?>( "count" ),
                last_action = cardData.Value<int?>( "last_action" ),
                xp_count = cardData.Value<int?>( "xp_count" ),
                parts = cardData.Value<int?>( "parts" ),
                redeemCardId = cardData.Value<int?>("redeem_card_id" ),
                built = null
            };
        }

        /// <summary>
        /// Cached after the first lookup. When Loca returns the key itself, the key is returned but
        /// not cached, so later reads retry. Part cards look up part_name with the translated name
        /// plus a trailing space as its name value.
        /// </summary>
        public string Translation {
            get {
                if( translation == null ) {
                    var translationId = name + "_name";
                    translation = Services.Loca.Get( translationId );
                    if( translation == translationId ) {
                        translation = null;
                        return translationId;
                    }
                    if( HasCardInfo<CardPartInfo>() ) {
                        translation = Services.Loca.Get( "part_name", "name", translation + " " );
                    }
                }

                return translation;
            }
            set {
                translation = value;
            }
        }

        /// <summary>
        /// Unlike Translation, caches whatever Loca returns, including an echoed key.
        /// </summary>
        public string Description {
            get {
                if( description == null ) {
                    var translationId = name + "_description";
                    description = Services.Loca.Get( translationId );
                }

                return description;
            }
            set {
                description = value;
            }
        }

        public IPrice Price {
            get {
                if( _price == null ) {
                    _price = new VOPrice(
                        this.price_id, this.price, Currency, this.level, this.normalized, string.Empty
                    );
                }
                return this._price;
            }
        }

        /// <summary>
        /// Compares only Id, so two VOCards with the same Id but different counts or prices are
        /// equal; GetHashCode also depends on Id alone.
        /// </summary>
        public override bool Equals( object obj ) {
            if( obj != null && obj is VOCard ) {
                var card = (VOCard)obj;
                if( card.Id == Id ) {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode() {
            return Id.GetHashCode() * 17;
        }

        /// <summary>
        /// Takes the incoming LastAction only when this card had no copies or the incoming count is
        /// higher: local 2 and incoming 3 copy it, local 3 and incoming 1 keep it. Count is always
        /// assigned.
        /// </summary>
        public void Update( ICard card ) {
            if( this.Count == 0 || Count < card.Count ) {
                LastAction = card.LastAction;
            }
            Count = card.Count;
        }

        /// <summary>
        /// Replaces shop, price and text data from another card; assigning Translation overrides
        /// the cached lookup, and the Count assignment may publish a change message.
        /// </summary>
        public void FullyUpdate(ICard card) {
            LastAction = card.LastAction;
            in_shop = card.in_shop;
            in_trade = card.in_trade;
            ManuallyUnlocked = card.ManuallyUnlocked;
            name = card.name;

            SetPrice(card.Price);
            rarity = card.rarity;
            stack_size = card.stack_size;
            max_stock_amount = card.max_stock_amount;
            max_build_amount = card.max_build_amount;
            Translation = card.Translation;
            type = card.type;
            unique = card.unique;
            Count = card.Count;
        }

	    /// <summary>
	    /// Writes the flat price fields and caches the given price object, so Price returns that
	    /// object rather than a rebuilt one.
	    /// </summary>
	    private void SetPrice( IPrice price ) {
		    price_id = price.Id;
		    this.price = price.Price;
		    Currency = price.Currency;
		    level = price.MinLevel;
		    normalized = price.Normalized;
		    _price = price;
	    }

        /// <summary>
        /// Applies the user's ownership data for this card.
        /// </summary>
        public void UpdateUserHasCardInfos( UserHasCardData data ) {
            this.count = data.count;
            this.last_action = data.last_action;
            this.xp_count = data.xp_count;
            this.built = data.built;
            this.ManuallyUnlocked = data.man_unlocked;
        }

        public int ReleaseXp
        {
            get
            {
                // Two percent of the sell price, rounded down: a SellPrice of 250 gives 5, and 49
                // gives 0.
                return (int)Math.Floor(this.Price.SellPrice * 0.02);
            }
        }

        public int Count {
            get {
                return count.HasValue ? count.Value : 0;
            }
            // A null count counts as 0, so setting 0 on a fresh card stores 0 without publishing;
            // any real change sends the old and new values.
            set {
                var oldCount = this.count.HasValue ? this.count.Value : 0;
                this.count = value;
                if( value != oldCount ) {
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish( new UserCardChangedMessage( this, this, oldCount, value ) );
                }
            }
        }

        public int LastAction {
            get {
                return last_action.HasValue ? last_action.Value : 0;
            }
            set {
                last_action = value;
            }
        }

        public bool ManuallyUnlocked {
            get {
                return manually_unlocked;
            }
            set {
                manually_unlocked = value;
            }
        }
    }
}
