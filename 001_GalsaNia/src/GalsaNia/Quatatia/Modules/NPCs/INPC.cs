/*
 * Declares a user's NPC instance, with its template and a cooldown expiry held as a DeltaTime.
 */
using GalsaNia.Quatatia.Park;
namespace GalsaNia.Quatatia.Modules.NPCs
{
    public interface INPC
    {
        int id { get; set; }
        int npc_id { get; set; }
        DeltaTime cooldown_expires_delta { get; set; }
        INPCTemplate Template { get; set; }
    }
}
