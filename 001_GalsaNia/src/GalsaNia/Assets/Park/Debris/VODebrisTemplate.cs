/*
 * Holds the per-type settings for a debris object: footprint, cleaning time, XP and up to two
 * price options.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using System;

namespace GalsaNia.Assets.Park.Debris
{
	[Serializable]
	[JsonObject]
	[JsonConverter(typeof(GalsaNia.Assets.Park.Debris.VODebrisTemplateConverter))]
	public class VODebrisTemplate : VOParkObjectTemplate
	{
		/// <summary>
		/// Cleaning time, which callers multiply by 60 before using it as seconds, so 5 becomes
		/// 300.
		/// </summary>
		public int clean_duration;

		public int cell_width;

		public int cell_height;

		public int price_id;

		public int alt_price_id;

		public int clean_xp;

		public Currency currency;

		public int price;

		public int min_level;

		public Currency alt_currency;

		public int alt_price;

		public int alt_min_level;

		public VODebrisTemplate()
		{
		}
	}
}
