/*
 * Fills a trade notification's view from TradeNotificationData by overriding
 * AbstractNotification's ProcessData. It sets the title, the offered and requested cards, the
 * optional left and right subtitles and the displayed price. Unlike the backend notification
 * above, it calls no base ProcessData.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeNotification : AbstractNotification<TradeNotificationData<ICard>>
    {
        public CardViewModel OfferedCard;
        public CardViewModel RequestedCard;
        public Text AdvisorTitle;
        public Text AdvisorContent;
        public Text LeftSubTitle;
        public Text RightSubTitle;
        public Text TitleLabel;
        public PriceDisplayConfig Price;

        #region implemented abstract members of AbstractNotification

        protected override void ProcessData(TradeNotificationData<ICard> data)
        {
            TitleLabel.text = data.Title;
            // A null Offer fails the `is ICard` test, so the card view keeps its previous card.
            if (data.Offer is ICard)
            {
                OfferedCard.Card = data.Offer;
            }
            if (data.Request is ICard)
            {
                RequestedCard.Card = data.Request;
            }
            // Subtitles with empty or null text are hidden rather than cleared. A missing Text
            // reference is skipped.
            if (LeftSubTitle != null && !string.IsNullOrEmpty(data.LeftSubTitle))
            {
                LeftSubTitle.text = data.LeftSubTitle;
            }
            else if (LeftSubTitle != null)
            {
                LeftSubTitle.gameObject.SetActive(false);
            }
            if (RightSubTitle != null && !string.IsNullOrEmpty(data.RightSubTitle))
            {
                RightSubTitle.text = data.RightSubTitle;
            }
            else if (RightSubTitle != null)
            {
                RightSubTitle.gameObject.SetActive(false);
            }
            // Assigned last and without a null check, so the Price reference has to be set on the
            // component.
            Price.Price = data.Price;
        }
        #endregion
    }
}
