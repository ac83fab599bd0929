/*
 * Defines card type flags, one category bit set per card type, ordered rarity levels, and a shared
 * event bit used to classify cards.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Cards
{
	/// <summary>
	/// Each member is a distinct power of two, so a mask such as Animal | Plant (131073) selects
	/// several types at once. Unknown is 0 and matches no bit.
	/// </summary>
	[Flags]
	public enum CardType
	{
		Unknown = 0,
		Animal = 1,
		Enclosure = 2,
		Enclosure_Object = 4,
		[Obsolete("Not in use in Farm")]Enclosure_Building = 8,
		Building = 16,
		Decoration = 32,
		Employee = 64,
		Ground = 128,
		Money = 256,
		[Obsolete("Not in use in Farm")]Fodder = 512,
		[Obsolete("Not in use in Farm")]Baby = 1024,
		Part = 2048,
		Guild = 4096,
		Bulldozer = 8192,
		Terrain = 16384,
		Npc = 32768,
		Enclosure_Attachment = 65536,
		Plant = 131072,
		Landmark = 262144
	}

	/// <summary>
	/// Plain ordered values, not flags: Common is 1 and Wonder is 5, with None at 0 as the default.
	/// </summary>
	public enum CardRarity
	{
		None = 0,
		Common = 1,
		Uncommon = 2,
		Rare = 3,
		Unique = 4,
		Wonder = 5
	}

	[Flags]
	[Obsolete("Not in use in Farm")]public enum CardAnimalsEnclosuresCategory
	{
		Unknown = 0,
		Grass = 1 << 0,
		Forrest = 1 << 1,
		Savanna = 1 << 2,
		Jungle = 1 << 3,
		Rocks = 1 << 4,
		Ice = 1 << 5,
		Water = 1 << 6
	}

	[Flags]
	public enum CardPlantCategory
	{
		Unknown = 0,
		Corn = 1 << 0,
		Vegetables = 1 << 1,
		Fruits = 1 << 2,
		Wood = 1 << 3,
		Herbal = 1 << 4,
		Fiber = 1 << 5,
		Flower = 1 << 6
	}

	/// <summary>
	/// Category bits that cards of several types share: Event marks the season event's cards.
	/// </summary>
	public static class CardGroup
	{
		/// <summary>
		/// Value 256. Because it is an int, it can be ORed into a card's int category whichever
		/// category enum that card's type uses.
		/// </summary>
		public const int Event = 1 << 8;
	}

	[Flags]
	public enum CardGroundCategory
	{
		Unknown = 0,
		Ground = 1 << 0,
		Terrain = 1 << 1
	}

	[Flags]
	public enum CardBuildingCategory
	{
		Unknown = 0,
		Production = 1 << 0,
		Special = 1 << 1,
		/// <summary>
		/// Market skips bits 2 and 3, so its value is 16, not 4.
		/// </summary>
		Market = 1 << 4
	}
		
	[Flags]
	public enum CardAnimalCategory
	{
		Unknown = 0,
		Small = 1 << 0,
		Middle = 1 << 1,
		Large = 1 << 2
	}

	[Flags]
	public enum CardDecorationsCategory
	{
		Unknown = 0,
		Bushes = 1 << 0,
		Flowers = 1 << 1,
		Boundaries = 1 << 2,
		Trees = 1 << 3,
		Special = 1 << 4,
		Wonder = 1 << 5,
		Trophy = 1 << 6,
		Bulldozer = 1 << 7,
		Temporary = 1 << 8
	}

	[Flags]
	[Obsolete("Not in use in Farm")]public enum CardFacilitiesCategory
	{
		Unknown = 0,
		Shop = 1 << 0,
		Buildings = 1 << 1,
		Misc = 1 << 2,
		Paths = 1 << 3
	}
}
