/*
 * Provides a fixed set of decoration kinds, each one shared instance stored under its type string
 * in a static registry. The static constructor fills the registry. An implicit conversion maps a
 * string back to its registered instance. Equality and hashing go by type string, so instances can
 * be compared with each other or with raw strings through ==.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    public class DecorationType
    {
        private static Dictionary<string, DecorationType> _types;

        private DecorationType(string type)
        {
            TypeString = type;
        }

        static DecorationType()
        {
            // Must be created before the Add calls below, which insert into it.
            _types = new Dictionary<string, DecorationType>();
            PLANT = Add("plant");
            OBJECT = Add("object");
            WONDER = Add("wonder");
            WISHING_WELL = Add("wishingwell");
        }

        public static DecorationType PLANT { get; private set; }
        public static DecorationType OBJECT { get; private set; }
        public static DecorationType WONDER { get; private set; }
        public static DecorationType WISHING_WELL { get; private set; }
        public string TypeString { get; private set; }

        protected static DecorationType Add(string type)
        {
            DecorationType decorationType = new DecorationType(type);
            // Dictionary.Add throws ArgumentException on a repeated type string, so each string
            // can be registered once only.
            _types.Add(type, decorationType);
            return decorationType;
        }

        public override bool Equals(object obj)
        {
            if (obj is DecorationType)
            {
                DecorationType g = (DecorationType)obj;
                if (g.TypeString != null && g.TypeString.Equals(TypeString))
                {
                    return true;
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return (TypeString.GetHashCode());
        }

        /// <summary>
        /// Only registered strings convert: "plant" yields PLANT, while an unknown string such as
        /// "tree" throws InvalidCastException.
        /// </summary>
        public static implicit operator DecorationType(string s)
        {
            if (_types.ContainsKey(s))
            {
                return (_types[s]);
            }
            else
            {
                throw new InvalidCastException("Cannot cast " + s + " to DecorationType: no type found for " + s);
            }
        }

        public static bool operator ==(DecorationType a, DecorationType b)
        {
            // Gives false if either operand is null, both null included; != negates this, so it
            // gives true whenever an operand is null.
            if (((object)a) == null || ((object)b) == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator ==(DecorationType a, string b)
        {
            if (((object)a) == null || b == null)
            {
                return false;
            }
            // Ordinal, case-sensitive comparison: WISHING_WELL == "wishingwell" is true, but
            // WISHING_WELL == "WishingWell" is false.
            return a.TypeString.Equals(b);
        }

        public static bool operator !=(DecorationType a, DecorationType b)
        {
            return !(a == b);
        }

        public static bool operator !=(DecorationType a, string b)
        {
            return !(a == b);
        }
    }
}
