/*
 * A placed enclosure whose TemplateId reports enclosure_id, with its attachment count and a raw
 * byte payload.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    public class VOEnclosure : VOParkObject
    {
        public int enclosure_id { get; set; }

        public int attachement_count { get; set; }

        public override int TemplateId
        {
            get
            {
                return enclosure_id;
            }
        }

        public byte[] game_object_data { get; set; }
    }
}
