/*
 * Catalogue data for an enclosure type, read via VOEnclosureTemplateConverter, with its allowed
 * enclosure types, free space, attachment template, popularity and an indestructible flag.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    using Newtonsoft.Json;
    using System;
    using System.Diagnostics.CodeAnalysis;

    [JsonConverter(typeof(VOEnclosureTemplateConverter))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This warning shows up for some unknown reasons.")]
    [JsonObject]
    [Serializable]
    public class VOEnclosureTemplate : VOParkObjectTemplate
    {
        public uint enclosure_types { get; set; }

        public int free_space { get; set; }

        public VOAttachementTemplate AttachmentTemplate { get; set; }

        public bool indestructible { get; set; }

        public int popularity { get; set; }

        /// <summary>
        /// Uses typeof of this class rather than the runtime type, giving
        /// "GalsaNia.Quatatia.ValueObjects.VOEnclosureTemplate: X" for game_object_type "X", even
        /// when called on a subclass.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}", typeof(VOEnclosureTemplate).ToString(), game_object_type);
        }
    }  
}
