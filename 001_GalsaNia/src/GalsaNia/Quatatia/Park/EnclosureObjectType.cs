/*
 * Defines two closed sets of string-tagged type values: plant kinds and enclosure object kinds.
 * Each set is a fixed group of instances registered in a private dictionary when its class is
 * first used. Strings convert implicitly to the registered instance, so code can pass a tag such
 * as "tree" where a type is expected. Equality rests on the tag string, and the == operators also
 * accept a raw string on the right.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
	public class PlantType
	{
		/// <summary>
		/// Maps each tag to its single instance. Only Add fills it, so the implicit conversion
		/// returns the same object for a given tag every time.
		/// </summary>
		static Dictionary<string, PlantType> _types;
		
		public static PlantType TREE {get;private set;}
		public static PlantType CROP {get;private set;}
		
		public string TypeString {get; private set;}
		
		
		PlantType (string type)
		{
			TypeString = type; 
		}
		
		/// <summary>
		/// Runs before any static member is read, so TREE, CROP and the registry are set before the
		/// first string conversion.
		/// </summary>
		static PlantType ()
		{
			_types = new Dictionary<string, PlantType>();
			TREE = PlantType.Add("tree");
			CROP = PlantType.Add("crop");
		}
		/// <summary>
		/// Dictionary.Add throws if the tag is already registered, so each tag can exist only once.
		/// </summary>
		protected static PlantType Add(string type)
		{
			PlantType pt = new PlantType (type);
			_types.Add (type, pt);
			return pt;
		}
		
		public override bool Equals (object obj)
		{
			if(obj is PlantType)
			{
				PlantType pt = (PlantType)obj;
				if(pt.TypeString != null && pt.TypeString.Equals(this.TypeString))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Hashes the tag to match Equals, so equal types fall into the same hash bucket.
		/// </summary>
		public override int GetHashCode ()
		{
			return this.TypeString.GetHashCode();
		}

		/// <summary>
		/// Lookup is exact and case-sensitive: "tree" gives TREE, while "Tree" throws
		/// InvalidCastException.
		/// </summary>
		public static implicit operator PlantType(string s)
		{
			if(_types.ContainsKey(s))
			{
				return _types[s];
			}
			throw new InvalidCastException("Cannot cast "+s+" to DecorationType: no type found for "+s);
		}

		/// <summary>
		/// A null on either side yields false, so two null references also compare unequal and !=
		/// reports them as different.
		/// </summary>
		public static bool operator == (PlantType a, PlantType b)
		{
			if (System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
					return false;
			return a.Equals(b);
		}
		public static bool operator == (PlantType a, string b)
		{
			if (System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
					return false;
			return a.TypeString.Equals(b);
		}
		
		public static bool operator != (PlantType a, PlantType b)
		{
			return !(a == b);
		}
		public static bool operator != (PlantType a, string b)
		{
			return !(a == b);
		}
		
	
	
	}
	
	public class EnclosureObjectType
	{
		static Dictionary<string, EnclosureObjectType> _types;
		
		public static EnclosureObjectType DRINKING {get;private set;}
		public static EnclosureObjectType FEEDING {get;private set;}
		public static EnclosureObjectType BABY {get;private set;}
		public static EnclosureObjectType BARN {get;private set;}
		public static EnclosureObjectType REST {get;private set;}
		
		public string TypeString {get; private set;}
		
		
		EnclosureObjectType (string type)
		{
			TypeString = type; 
		}
		
		static EnclosureObjectType ()
		{
			_types = new Dictionary<string, EnclosureObjectType>();
			// The tags differ from the property names: "care" converts to DRINKING and "food" to
			// FEEDING, while "drinking" throws.
			DRINKING = EnclosureObjectType.Add("care");
			FEEDING = EnclosureObjectType.Add("food");
			BABY = EnclosureObjectType.Add("baby");
			BARN = EnclosureObjectType.Add("barn");
			REST = EnclosureObjectType.Add("rest");
		}
		protected static EnclosureObjectType Add(string type)
		{
			EnclosureObjectType obj = new EnclosureObjectType (type);
			_types.Add (type, obj);
			return obj;
		}
		
		public override bool Equals (object obj)
		{
			if(obj is EnclosureObjectType)
			{
				EnclosureObjectType obj2 = (EnclosureObjectType)obj;
				if(obj2.TypeString != null && obj2.TypeString.Equals(this.TypeString))
				{
					return true;
				}
			}
			return false;
		}
		
		public override int GetHashCode ()
		{
			return this.TypeString.GetHashCode();
		}

		public static implicit operator EnclosureObjectType(string s)
		{
			if(_types.ContainsKey(s))
			{
				return _types[s];
			}
			throw new InvalidCastException("Cannot cast "+s+" to EnclosureObjectType: no type found for "+s);
		}

		public static bool operator == (EnclosureObjectType a, EnclosureObjectType b)
		{
			if (System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
					return false;
			return a.Equals(b);
		}
		/// <summary>
		/// Compares the tag directly, so DRINKING == "care" is true without converting the string.
		/// </summary>
		public static bool operator == (EnclosureObjectType a, string b)
		{
			if (System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
					return false;
			return a.TypeString.Equals(b);
		}
		
		public static bool operator != (EnclosureObjectType a, EnclosureObjectType b)
		{
			return !(a == b);
		}
		
		/// <summary>
		/// Negates the string overload, so a null type compared with any string gives true.
		/// </summary>
		public static bool operator != (EnclosureObjectType a, string b)
		{
			return !(a == b);
		}
	}
	
	
}
