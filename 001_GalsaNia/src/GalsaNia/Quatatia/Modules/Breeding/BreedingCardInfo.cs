/*
 * Holds a card's breeding settings and exposes the two breeding costs as price objects. It can be
 * filled in three ways: by Json.NET through the JsonProperty names, by FromJToken from a raw
 * token, or by .NET serialization. For the last way, the SerializationInfo constructor reads the
 * same five keys that GetObjectData writes.
 */
using System;
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding
{
	[Serializable, JsonObject]
	public class BreedingCardInfo : ISerializable, ICardInfo
	{
		/// <summary>
		/// Price objects cached by the BreedingPrice and BreedingFodderPrice getters on their first
		/// read.
		/// </summary>
		private IPrice _breedingPrice;
		private IPrice _breedingFodderPrice;

		public BreedingCardInfo() {}
        /// <summary>
        /// Reads back the keys that GetObjectData writes; Card is not among them, so it stays null
        /// after this path.
        /// </summary>
        public BreedingCardInfo(SerializationInfo info, StreamingContext ctxt)
        {
            RequiredSpace = (string)info.GetValue("RequiredSpace", typeof(string));
            FavoredBy = (string)info.GetValue("FavoredBy", typeof(string));
            BreedingProb = (float)info.GetValue("BreedingProb", typeof(float));
			breeding_price = (int)info.GetValue("breeding_price", typeof(int));
			breeding_fodder_premium = (int)info.GetValue("breeding_fodder_premium", typeof(int));
        }

        [JsonProperty("required_space")]
        public string RequiredSpace { get; set; }

        [JsonProperty("favored_by")]
        public string FavoredBy { get; set; }

		[JsonProperty("breeding_prob")]
		public float BreedingProb { get; set; }

		public ICard Card { get; set; }

		/// <summary>
		/// The setter is public so loaders can fill it, but the getter is private; other code sees
		/// the amount only through BreedingPrice or BreedingFodderPrice.
		/// </summary>
		public int breeding_price { private get; set; }
		public int breeding_fodder_premium { private get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("RequiredSpace", RequiredSpace);
            info.AddValue("FavoredBy", FavoredBy);
            info.AddValue("BreedingProb", BreedingProb);
			info.AddValue("breeding_price", breeding_price);
			info.AddValue("breeding_fodder_premium", breeding_fodder_premium);
        }

		/// <summary>
		/// Maps the snake_case keys onto the properties, including the two raw price amounts; Card
		/// is left unset.
		/// </summary>
		public static BreedingCardInfo FromJToken(JToken token)
		{
			return new BreedingCardInfo()
			{
				RequiredSpace = token.Value<string>("required_space"),
				FavoredBy = token.Value<string>("favored_by"),
				BreedingProb = token.Value<float>("breeding_prob"),
				breeding_price = token.Value<int>("breeding_price"),
				breeding_fodder_premium = token.Value<int>("breeding_fodder_premium")
			};
		}

		public IPrice BreedingPrice
		{
			get
			{
				// Built once from breeding_price in the default currency; writes to breeding_price
				// after the first read do not change the cached price.
				if (_breedingPrice == null)
				{
					_breedingPrice = new VOPrice()
					{
						Price = breeding_price,
						Currency = Currency.Default
					};
				}
				return _breedingPrice;
			}
		}

		public IPrice BreedingFodderPrice
		{
			get
			{
				// Cached in the same way, but from breeding_fodder_premium and in the premium
				// currency.
				if (_breedingFodderPrice == null)
				{
					_breedingFodderPrice = new VOPrice()
					{
						Price = breeding_fodder_premium,
						Currency = Currency.Premium
					};
				}
				return _breedingFodderPrice;
			}
		}
    }
}
