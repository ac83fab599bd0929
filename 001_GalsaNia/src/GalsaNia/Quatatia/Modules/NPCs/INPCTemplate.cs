/*
 * Declares an NPC template: its card, skin and cooldown length.
 */
namespace GalsaNia.Quatatia.Modules.NPCs
{
    public interface INPCTemplate
    {
        int id { get; set; }
        int card_id { get; set; }
        string skin { get; set; }
        int cooldown { get; set; }
    }
}
