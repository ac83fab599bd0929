/*
 * Holds the library entries returned by the getLibraryCards call as UserHasCardData items.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Modules.Cards.DataTransfer
{
    public class GetLibraryCardsResponse
	{

        public List<UserHasCardData> Library { get; set; }
    }
}
