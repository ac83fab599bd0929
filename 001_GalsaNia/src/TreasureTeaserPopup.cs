/*
 * Popup with a close action and a retrieve action. Retrieve picks up condition reward 2 through
 * the card manager and then closes the popup; it ignores its data.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Core.Service;

public class TreasureTeaserPopup : AbstractNotification<StandardNotificationData>
{
	public TreasureTeaserPopup()
	{
	}

	public void OnClose()
	{
		this.Manager.CloseCurrentPopup();
	}

	protected override void ProcessData(StandardNotificationData data)
	{
	}

	public void OnRetrieveButtonClicked()
	{
		ServiceLocator.Instance.GetService<ICardManager>().PickupConditionReward(2);
		this.Manager.CloseCurrentPopup();
	}
}
