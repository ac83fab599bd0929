/*
 * NPC data object. TemplateId reads npc_id, and the explicit INPC.id reads and writes the
 * inherited id, so both views share one value.
 */
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.NPCs
{
    public class VONPC : VOParkObject, INPC
    {
        public VONPC()
        {
        }

        public int npc_id { get; set; }

        public override int TemplateId { get { return npc_id; } }

        public DeltaTime cooldown_expires_delta { get; set; }

        public INPCTemplate Template { get; set; }

        int INPC.id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
