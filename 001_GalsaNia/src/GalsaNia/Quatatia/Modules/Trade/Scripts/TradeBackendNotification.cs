/*
 * Fills a backend trade notification's view from its data. The data goes to the base ProcessData
 * first. Then the title is set, the offered and requested cards go to their card views, and each
 * optional subtitle is either written or hidden.
 */
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Trade.Scripts
{
    public class TradeBackendNotification : BackendNotification<TradeBackendNotificationData<ICard>>
    {
        public CardViewModel OfferedCard;
        public CardViewModel RequestedCard;
        public Text AdvisorTitle;
        public Text AdvisorContent;
        public Text LeftSubTitle;
        public Text RightSubTitle;
        public Text TitleLabel;

        protected override void ProcessData(TradeBackendNotificationData<ICard> data)
        {
            // The base runs first, so the assignments below come after whatever it applies.
            base.ProcessData(data);
            TitleLabel.text = data.Title;
            // A null Offer fails the `is ICard` test, so the offered card view keeps whatever card
            // it already had.
            if (data.Offer is ICard)
            {
                OfferedCard.Card = data.Offer;
            }
            if (data.Request is ICard)
            {
                RequestedCard.Card = data.Request;
            }
            // An empty or null subtitle hides its Text object instead of blanking it. If no Text
            // is wired, the subtitle is skipped altogether.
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
        }
    }
}
