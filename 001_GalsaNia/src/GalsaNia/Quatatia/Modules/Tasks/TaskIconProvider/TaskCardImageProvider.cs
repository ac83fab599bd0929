/*
 * Icon provider that points at a card: GetTaskCard looks the card up by id in the card manager on
 * each call, and no icon name is given.
 */
using GalsaNia.Quatatia.Modules.Cards;

namespace GalsaNia.Quatatia.Modules.Tasks.TaskIconProvider
{
    public class TaskCardImageProvider : ITaskIconProvider
    {
        private ICardManager _cards;
        private int _cardId;

        public TaskCardImageProvider(int cardId, ICardManager cards)
        {
            _cardId = cardId;
            _cards = cards;
        }

        public ICard GetTaskCard()
        {
            return _cards.GetCard(_cardId);
        }

        public string GetIconName()
        {
            return string.Empty;
        }
    }
}
