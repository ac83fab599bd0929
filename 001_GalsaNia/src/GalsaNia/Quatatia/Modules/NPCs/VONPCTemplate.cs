/*
 * Serializable NPC template that adds a skin and a cooldown to the park object template. The
 * explicit INPCTemplate id and card_id properties read and write the inherited fields, so the
 * interface and the base class always share the same values.
 */
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.NPCs
{
    [JsonObject]
    [System.Serializable]
    public class VONPCTemplate : VOParkObjectTemplate, INPCTemplate
    {
        public VONPCTemplate()
        {
        }

        public string skin { get; set; }

        public int cooldown { get; set; }


        #region INPCTemplate implementation

        int INPCTemplate.id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        int INPCTemplate.card_id
        {
            get
            {
                return card_id;
            }
            set
            {
                card_id = value;
            }
        }

        #endregion
    }
}
