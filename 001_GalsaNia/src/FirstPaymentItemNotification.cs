/*
 * Popup for a first payment item that stores its data and adds none of the configured buttons. Its
 * click handler closes the popup and then opens the payment controller.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Payment;

public class FirstPaymentItemNotification : AbstractNotification<FirstPaymentItemNotificationData> {
	
	FirstPaymentItemNotificationData notificationData;

	public FirstPaymentItemNotification() {
		
	}

	protected override void AddButton(NotificationButton buttonInfo)
    {
        
    }

	protected override void ProcessData(FirstPaymentItemNotificationData data) {
		notificationData = data;
	}

	public void OnButtonClicked()
	{
	    Close();
        PaymentController.Instance.Open();
	}
}

public class FirstPaymentItemNotificationData : StandardNotificationData
{}
