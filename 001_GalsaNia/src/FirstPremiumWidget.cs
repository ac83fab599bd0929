/*
 * Keeps a first-purchase premium widget visible only while the settings report premium as unpaid,
 * and hides it once a premium payment succeeds. Clicking it publishes a popup with a cancel button
 * and a buy button; the buy button's callback closes the current popup.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class FirstPremiumWidget : MonoBehaviour
{
    private IMessageBus _eventBus;
    private ISettingsManager _settingsManager;

    private void Awake()
    {
        var serviceLocator = ServiceLocator.Instance;

        this._eventBus = serviceLocator.GetService<IMessageBus>();
        this._eventBus.Subscribe<PremiumPaymentSucceededMessage>(this.OnPremiumPaymentSucceeded);

        this._eventBus.Subscribe<SettingsChangedMessage>(this.OnSettingsChanged);
        this._settingsManager = serviceLocator.GetService<ISettingsManager>();
    }

    private void OnPremiumPaymentSucceeded(PremiumPaymentSucceededMessage changedBalance)
    {
        // Hides the widget on any payment success; the message contents are not read.
        this.gameObject.SetActive(false);
    }
    
    private void OnSettingsChanged(SettingsChangedMessage settingsMsg)
    {
        // Visibility follows HasPaidPremium on every settings change: the widget is shown when it
        // is false and hidden when it is true.
        if (!settingsMsg.Settings.HasPaidPremium)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void onClick()
    {
        // The cancel button has no callback and the buy button calls OnBuyPremium. Title, content
        // and button labels come from Loca keys, and Icon is given as a name string.
        this._eventBus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(StandardNotification), new[] { new NotificationButton(Loca.Get("alert_button_cancel"), null, true), new NotificationButton(Loca.Get("alert_button_bank_premium"), OnBuyPremium, true) }, new StandardNotificationData
        {
            Title = Loca.Get("popup_first_premium_title"),
            Content = Loca.Get("popup_first_premium_content"),
            Icon = "icon_erstkaeufer_big",
        })));
    }

    private void OnBuyPremium(INotification notification)
    {
        this._eventBus.Publish(new CloseCurrentPopupMessage(this));
    }
}
