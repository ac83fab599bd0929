/*
 * Backend notification data for a successful payment that adds no fields to its base.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace Assets.Quatatia.Payment.Notifications
{
    public class PaymentSuccessfulNotificationWithoutCardsData : BackendNotificationData
    {
    }
}
