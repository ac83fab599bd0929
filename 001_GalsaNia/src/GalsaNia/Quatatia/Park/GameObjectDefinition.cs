/*
 * Holds the parsed settings for one kind of game object: occupied and influence cell sets, offsets
 * and scales for the normal and baby forms, pin data and component references. It also keeps a
 * list of extension objects that callers look up by type.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using UnityEngine;

namespace GalsaNia.Quatatia.Park
{
    public class GameObjectDefinition
    {
        public CellSet occupation;
        public CellSet influence;
        public int spotrange;
        public String type;
        public String skin;
        public Vector2 offset;
        public Vector2 offsetBaby;
        public float scale;
        public float scaleBaby;

        public String PinIcon { get; set; }
        public Vector2 PinOffset { get; set; }

        /// <summary>
        /// Extensions stay in insertion order and duplicates are allowed, so lookups see the
        /// earliest matching entry.
        /// </summary>
        private List<IExtendedGameObjectDefinition> _extendedDefinitions = new List<IExtendedGameObjectDefinition>();

        public List<GameObjectComponentRef> Components { get; set; }

        public void AddExtension(IExtendedGameObjectDefinition def)
        {
            _extendedDefinitions.Add(def);
        }

        public bool HasExtension(Type t)
        {
            foreach (var ed in _extendedDefinitions)
            {
                if (t.IsInstanceOfType(ed))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasExtension<T>()
        {
            return HasExtension(typeof(T));
        }

        /// <summary>
        /// Returns the first extension assignable to T, which includes subclasses and interface
        /// implementations, or default(T) (null for reference types) when nothing matches.
        /// </summary>
        public T GetExtension<T>()
        {
            foreach (var ed in _extendedDefinitions)
            {
                if (typeof(T).IsInstanceOfType(ed))
                {
                    return (T)(object)ed;
                }
            }
            return default(T);
        }
    }
}
