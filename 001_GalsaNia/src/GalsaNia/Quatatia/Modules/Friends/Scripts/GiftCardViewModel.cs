using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    /// <summary>
    /// Card tile of a received gift: the gift's card and the name of the friend who sent it. Null
    /// shows an empty tile.
    /// </summary>
    public class GiftCardViewModel : CardViewModel
    {
        public Text Sender;

        private FriendGift _gift;

        public FriendGift Gift
        {
            get { return _gift; }
            set
            {
                _gift = value;
                if (Sender != null)
                {
                    Sender.text = _gift != null ? _gift.Username : string.Empty;
                }
                Card = _gift != null ? _gift.Card : null;
            }
        }
    }
}
