/*
 * Base placed-object record with id, grid cell and flipped flag; TemplateId is 0 unless a subclass
 * overrides it.
 */
namespace GalsaNia.Quatatia.ValueObjects
{
    public class VOParkObject : IVOParkObject
    {
        public int id { get; set; }

        public int cell_x { get; set; }

        public int cell_y { get; set; }

        public bool flipped { get; set; }

        public virtual int TemplateId
        {
            get
            {
                return 0;
            }
        }
    }
}
