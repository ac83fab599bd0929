/*
 * Plain data for one value row in a popup: its kind, display text, description and an untyped
 * payload.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PopupDisplayData
    {
        public enum ValueTypes
        {
            Money,
            Premium,
            Xp,
            BreedingChance,
            Achievement
        }

        public ValueTypes ValueType { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public object ValueObject { get; set; }
    }
}
