/*
 * Reply to the part fetch: a bare list of per-card user entries.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.CardParts.DataTransfer
{
    public class GetCardPartsResponse : List<UserHasCardData>
    {
    }
}
