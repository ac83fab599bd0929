/*
 * Catalogue data for an enclosure object: its bonus, type, dimension text and two unsigned fields
 * of allowed enclosure and building types, read via VOEnclosureObjectTemplateConverter.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using Newtonsoft.Json;
    using System;
    using System.Diagnostics.CodeAnalysis;

    [JsonConverter(typeof(VOEnclosureObjectTemplateConverter))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This warning shows up for some unknown reasons.")]
    [JsonObject]
    [Serializable]
    public class VOEnclosureObjectTemplate : VOParkObjectTemplate
    {
        public int bonus { get; set; }

        /// <summary>
        /// Unsigned, so a negative number in the JSON makes uint.Parse throw in the converter.
        /// </summary>
        public uint allowed_enclosure_types { get; set; }

        public string enclosure_object_type { get; set; }

        public string dimension { get; set; }

        public uint allowed_enclosure_building_types { get; set; }
    }
}
