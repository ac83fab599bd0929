/*
 * Carries the season-event-finished notification's backend id, event name and currency keys, final
 * progress, balance gains and the list of rewards to display.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Notifications;

public class SeasonEventFinishedNotificationData : BackendNotificationData
{
    public int NotificationId { get; set; }
    public string EventName { get; set; }
    public string Currency { get; set; }
    public int EventProgress { get; set; }

    public int BalanceGain { get; set; }

    public int BalancePremiumGain { get; set; }

    public List<VOSeasonEventReward> Rewards { get; set; }
}
