/*
 * Backend notification data for a successful payment that also carries a list of cards and a
 * heading shown above them.
 */
using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;

namespace Assets.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotificationWithCardsData : BackendNotificationData
    {
        public List<ICard> Cards { get; set; }
        public string CardsTitle { get; set; }
    }
}
