/*
 * JSON-mapped value objects for trade offers and trade slots, plus the string constants an offer's
 * State takes. JsonProperty maps the snake_case server fields. A slot carries its offer and builds
 * its IPrice from flat price fields the first time Price is read.
 */
using System;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Trade
{
	public class TradeStates
	{
		/// <summary>
		/// Possible values of VOTradeOffer.State.
		/// </summary>
		public const string STATE_NEW = "new";
		public const string STATE_ACCEPTED = "accepted";
		public const string STATE_CANCELED = "canceled";
	}

	public class VOTradeOffer<TTradable>
	{
		public int Id { get; set; }

		[JsonProperty("expires_delta")]
		public DeltaTime ExpirationDeltaTime { get; set; }

		public string State { get; set; }

		[JsonProperty("user_id")]
		public int UserId { get; set; }

		[JsonProperty("is_personal")]
		public bool IsPersonalOffer { get; set; }

		public string Username { get; set; }
		
		public TTradable Offer { get; set; }
		
		public TTradable Request { get; set; }

		public int Amount { get; set; }
	}
	
	public class VOTradeSlot<TTradable>
	{
		public VOTradeSlot()
		{
		}

		[JsonProperty("buy_option_id")]
		public int BuyOptionId { get; set; }

		public string Identifier { get; set; }

		public string Type { get; set; }

		public VOTradeOffer<TTradable> Offer { get; set; }

		[JsonProperty("occupied_delta")]
		public DeltaTime OccupiedDeltaTime { get; set; }

		private IPrice _price;

		/// <summary>
		/// Write-only from outside: the deserializer fills these four fields, and only the Price
		/// property reads them.
		/// </summary>
		public int price_id {private get;set;}
		public int price {private get;set;}
		public Currency currency {private get;set;}
		public int min_level {private get;set;}

		public int Id { get; set; }

		public IPrice Price
		{
			get
			{
				// Built once and cached, so changes to price_id, price, currency or min_level
				// after the first read do not reach Price.
				if (_price == null)
				{
					_price = new VOPrice(price_id, price, currency, min_level, price, string.Empty);
				}
				return _price;
			}
		}
	}
}
