/*
 * Defines named entity types as a registry keyed by their string. Every instance is registered by
 * its protected constructor, and a string can be registered only once. Strings turn back into
 * instances only through an explicit cast that looks up the registry.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities {
  public class GameEntityType {
    protected GameEntityType(string type) {
      TypeString = type;
      // TypeString is already set when this throws. A duplicate such as a second "Tree" never
      // enters the registry, so each string maps to one instance.
      if (_types.ContainsKey(type)) throw new System.InvalidOperationException("GameEntityType " + type + " already exists!");
      _types.Add(type, this);
    }

    public string TypeString { get; private set; }

    public override string ToString() {
      return TypeString;
    }

    /// <summary>
    /// Equality is by TypeString, so it agrees with GetHashCode and with the
    /// one-instance-per-string registry.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is GameEntityType)
      {
        GameEntityType type = (GameEntityType) obj;
        if (type.TypeString != null && type.TypeString.Equals(TypeString))
          return true;
      }
      return false;
    }

    public override int GetHashCode() {
      return TypeString.GetHashCode();
    }

    public static explicit operator GameEntityType(string s) {
      // Unregistered strings throw InvalidCastException instead of returning null.
      if (!_types.ContainsKey(s)) throw new System.InvalidCastException("Cannot cast " + s + " to GameEntityType!");
      return _types[s];
    }

    public static implicit operator string(GameEntityType g) {
      return g.TypeString;
    }

    static private Dictionary<string, GameEntityType> _types = new Dictionary<string, GameEntityType>();
  }
}
