/*
 * Declares a separate notification type that inherits StandardNotification unchanged.
 */
using GalsaNia.Quatatia.Modules.Notifications;

public class RewardNotification : StandardNotification
{
}
