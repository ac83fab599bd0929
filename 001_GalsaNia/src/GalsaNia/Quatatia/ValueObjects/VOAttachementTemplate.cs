namespace GalsaNia.Quatatia.ValueObjects
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A template for a ground attachment: a path, a terrain or an enclosure floor. type_flags is
    /// matched against an enclosure template's enclosure_types.
    /// </summary>
    [JsonObject]
    [Serializable]
    public class VOAttachementTemplate : VOParkObjectTemplate
    {
        public string attachment_type { get; set; }

        public string ground_type { get; set; }

        public uint type_flags { get; set; }

        /// <summary>
        /// Copies the values of each new template onto the old one of the same id, so holders of
        /// the old object see them, and appends the templates whose id is new. Old templates
        /// missing from the new batch are kept.
        /// </summary>
        public static void UpdateOrExtendTemplates(List<VOAttachementTemplate> oldTemplates, IEnumerable<VOAttachementTemplate> newTemplates)
        {
            foreach (VOAttachementTemplate newTemplate in newTemplates)
            {
                VOAttachementTemplate old = oldTemplates.FirstOrDefault(t => t.id == newTemplate.id);
                if (old == null)
                {
                    oldTemplates.Add(newTemplate);
                    continue;
                }
                old.card_id = newTemplate.card_id;
                old.game_object_type = newTemplate.game_object_type;
                old.attachment_type = newTemplate.attachment_type;
                old.ground_type = newTemplate.ground_type;
                old.type_flags = newTemplate.type_flags;
            }
        }
    }
}
