/*
 * Defines a closed set of named building types, each registered once in a static string-keyed
 * table. Strings convert implicitly to the registered instance, and an unknown name throws
 * InvalidCastException. Equality compares type strings, with one exception: SHOP counts as equal
 * to FOOD and to SOUVENIR, in both directions.
 */
using System.Collections.Generic;
using System;

namespace GalsaNia.Quatatia.Park
{
	[Serializable]
	public class BuildingType
	{
		/// <summary>
		/// Filled only by the static constructor, through Add, with one entry per type string.
		/// </summary>
		private static Dictionary<string, BuildingType> _types;

		public static BuildingType ADMINISTRATION { get; private set; }

		public static BuildingType TRANSPORT { get; private set; }

		public static BuildingType WAREHOUSE { get; private set; }

		public static BuildingType PRODUCTION { get; private set; }

		public static BuildingType MARKET { get; private set; }

		public static BuildingType FARMHOUSE { get; private set; }

		public static BuildingType TRASH { get; private set; }

		public static BuildingType SHOP { get; private set; }

		public static BuildingType BREEDING { get; private set; }

		public static BuildingType FOOD { get; private set; }

		public static BuildingType SOUVENIR { get; private set; }

		public static BuildingType TOILET { get; private set; }

		public string TypeString { get; private set; }

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each name can be registered only once.
		/// </summary>
		static BuildingType()
		{
			_types = new Dictionary<string, BuildingType>();
			BuildingType.ADMINISTRATION = BuildingType.Add("administration");
			BuildingType.TRANSPORT = BuildingType.Add("transport");
			BuildingType.WAREHOUSE = BuildingType.Add("warehouse");
			BuildingType.PRODUCTION = BuildingType.Add("production");
			BuildingType.MARKET = BuildingType.Add("market");
			BuildingType.FARMHOUSE = BuildingType.Add("farmhouse");
			BuildingType.BREEDING = BuildingType.Add("breeding");
			BuildingType.FOOD = BuildingType.Add("food");
			BuildingType.SOUVENIR = BuildingType.Add("souvenir");
			BuildingType.TOILET = BuildingType.Add("toilet");
			BuildingType.TRASH = BuildingType.Add("trash");
			BuildingType.SHOP = BuildingType.Add("shop");
		}

		private BuildingType(string type)
		{
			this.TypeString = type;
		}

		protected static BuildingType Add(string type)
		{
			BuildingType buildingType = new BuildingType(type);
			BuildingType._types.Add(type, buildingType);
			return buildingType;
		}

		public override bool Equals(object obj)
		{
			// Non-BuildingType arguments, including null, give false.
			if (obj is BuildingType)
			{
				BuildingType buildingType = (BuildingType)obj;
				if (buildingType.TypeString != null && buildingType.TypeString.Equals(this.TypeString))
				{
					return true;
				}
				// SHOP equals FOOD or SOUVENIR, but FOOD does not equal SOUVENIR, so this equality
				// is not transitive.
				if (this.TypeString.Equals(BuildingType.SHOP.TypeString))
				{
					return buildingType.TypeString.Equals(BuildingType.FOOD.TypeString) || buildingType.TypeString.Equals(BuildingType.SOUVENIR.TypeString);
				}
				// The mirror case, so FOOD.Equals(SHOP) agrees with SHOP.Equals(FOOD).
				if (buildingType.TypeString.Equals(BuildingType.SHOP.TypeString))
				{
					return this.TypeString.Equals(BuildingType.FOOD.TypeString) || this.TypeString.Equals(BuildingType.SOUVENIR.TypeString);
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			return this.TypeString.GetHashCode();
		}

		public static implicit operator GalsaNia.Quatatia.Park.BuildingType(string s)
		{
			// The lookup is case-sensitive, so "Shop" throws while "shop" returns SHOP.
			if (GalsaNia.Quatatia.Park.BuildingType._types.ContainsKey(s))
			{
				return GalsaNia.Quatatia.Park.BuildingType._types[s];
			}
			throw new InvalidCastException("Cannot cast " + s + " to BuildingType: no type found for " + s);
		}

		public static bool operator ==(BuildingType a, BuildingType b)
		{
			// A null on either side gives false, even when both are null.
			return !((object)a == null) && !((object)b == null) && a.Equals(b);
		}

		public static bool operator ==(BuildingType a, string b)
		{
			if ((object)a == null || b == null)
			{
				return false;
			}
			// A string that is not registered throws rather than comparing as unequal.
			if (!GalsaNia.Quatatia.Park.BuildingType._types.ContainsKey(b))
			{
				throw new InvalidCastException("Cannot cast " + b + " to BuildingType: no type found for " + b);
			}
			return a.Equals(GalsaNia.Quatatia.Park.BuildingType._types[b]);
		}

		public static bool operator !=(BuildingType a, BuildingType b)
		{
			return !(a == b);
		}

		public static bool operator !=(BuildingType a, string b)
		{
			return !(a == b);
		}
	}
}
