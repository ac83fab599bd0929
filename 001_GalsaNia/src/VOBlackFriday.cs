/// <summary>
/// The answer of seasonalEvents.getShopDayEvent: the shop day (Black Friday) event. No caller reads
/// its fields yet.
/// </summary>
public class VOBlackFriday
{
}
