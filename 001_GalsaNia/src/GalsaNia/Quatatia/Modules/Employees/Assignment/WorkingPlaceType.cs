/*
 * Defines a closed set of working-place kinds as shared single instances, each keyed by its text
 * in a static registry. The static constructor fills the registry. Strings convert to the matching
 * instance through an implicit cast. Equality compares the stored text, so a value from the cast
 * and one from a static property match.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Employees.Assignment {
    public class WorkingPlaceType {
        public string TypeString { get; private set; }
        /// <summary>
        /// Registry from text to instance; keys are unique, so adding the same text twice makes
        /// Dictionary.Add throw.
        /// </summary>
        private static Dictionary<string, WorkingPlaceType> _types;

        private WorkingPlaceType(string type) {
            TypeString = type;
        }

        protected static WorkingPlaceType Add(string type) {
            var loc = new WorkingPlaceType(type);
            _types.Add(type, loc);
            return loc;
        }

        static WorkingPlaceType() {
            // The dictionary must exist before any Add call below, since Add writes into it.
            _types = new Dictionary<string, WorkingPlaceType>();

            BUILDING = Add("building");
            ENCLOSURE = Add("enclosure");
            PLANT = Add("plant");
            NONE = Add("none");
        }

        public static WorkingPlaceType BUILDING { get; private set; }

        public static WorkingPlaceType ENCLOSURE { get; private set; }

        public static WorkingPlaceType PLANT { get; private set; }

        public static WorkingPlaceType NONE { get; private set; }

        // 値での比較演算の実装
        public override bool Equals(object obj) {
            if (obj is WorkingPlaceType) {
                var loc = (WorkingPlaceType)obj;
                if (loc.TypeString != null && loc.TypeString.Equals(TypeString)) {
                    return true;
                }
            }
            return false;
        }

        /// ハッシュ値を求める処理
        public override int GetHashCode() {
            return TypeString.GetHashCode();
        }

        /// <summary>
        /// Looks the text up in the registry: "plant" returns the PLANT instance itself, while an
        /// unregistered text such as "tree" throws InvalidCastException.
        /// </summary>
        public static implicit operator WorkingPlaceType(string s) {
            if (_types.ContainsKey(s)) {
                return _types[s];
            }
            throw new System.InvalidCastException("Cannot cast " + s + " to WorkingPlaceType: no type found for " + s);
        }

        // 値での演算の実装
        public static bool operator == (WorkingPlaceType a, WorkingPlaceType b) {
            // A null on either side, even both, compares unequal.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator == (WorkingPlaceType a, string b) {
            if (ReferenceEquals(a, null) || b == null) {
                return false;
            }
            return a.TypeString.Equals(b);
        }

        public static bool operator != (WorkingPlaceType a, WorkingPlaceType b) {
            return !(a == b);
        }

        public static bool operator != (WorkingPlaceType a, string b) {
            return !(a == b);
        }
    }
}
