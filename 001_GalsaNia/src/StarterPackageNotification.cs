/*
 * Shows a popup offering the starter pack. Init reads the payment config, looks up the store
 * product, and writes the price text plus a crossed-out price at twice the value. ProcessData
 * keeps the notification data, and AddButton does nothing, so no generic buttons are added.
 * OnPurchase publishes a button update, starts the store purchase for the product found in Init
 * and closes the popup.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;

public class StarterPackageNotification : AbstractNotification<StarterPackageNotificationData>
{
    public Text Description;
    public Text Title;
    public Text PurchaseButtonText;
    public Text PriceText;
    public Text OldPriceText;

    StarterPackageNotificationData notificationData;
    VOPaymentConfig _starterPackageConfig;
    UnityEngine.Purchasing.Product _product;

    protected override void Init()
    {
        base.Init();

        _starterPackageConfig = PaymentController.Instance.StarterPackageConfig;
        // Without a config the texts stay unchanged and _product stays null.
        if (_starterPackageConfig == null)
            return;

        _product = PaymentController.Instance.StoreController.products.WithID(_starterPackageConfig.Identifier);

        // "f2" formats two decimals, e.g. 4.99 with currency USD shows "4.99 USD*".
        PurchaseButtonText.text = _product.metadata.localizedPrice.ToString("f2") + " " + _product.metadata.isoCurrencyCode + "*";
        PriceText.text = _product.metadata.localizedPrice.ToString("f2") + " " + _product.metadata.isoCurrencyCode;

        const float DISCOUNT = 0.5f;
        // Dividing by 0.5 doubles the price before rounding: 4.99 becomes 9.98 and then 10, shown
        // as "10USD" with no space.
        float counterPromotionPrice = Mathf.Round((float)_product.metadata.localizedPrice / DISCOUNT);
        OldPriceText.text = counterPromotionPrice + _product.metadata.isoCurrencyCode;
    }

    /// <summary>
    /// Empty override, so no buttons from notification data are created.
    /// </summary>
    protected override void AddButton(NotificationButton buttonInfo)
    {
    }

    protected override void ProcessData(StarterPackageNotificationData data)
    {
        notificationData = data;

        // Price scaled by the base exchange factor and floored, e.g. factor 1.5 and price 7 give
        // 10.
        float baseCost = Mathf.Floor(PaymentController.Instance.GetBaseExchangeFactor() * data.Price);
    }

    /// <summary>
    /// Refreshes the starter-pack button and starts the store purchase; the pack is marked as
    /// bought only when a purchase succeeds (StarterPackagePurchasedNotification).
    /// </summary>
    public void OnPurchase()
    {
        ServiceLocator.Instance.GetService<GalsaNia.Core.Messages.IMessageBus>().Publish(new GalsaNia.Quatatia.Modules.Cards.Messages.UpdateStarterPackageButton(this));
        // Uses the product id found in Init; the popup closes right after the call without waiting
        // for the purchase result.
        PaymentController.Instance.Purchase(_product.definition.id);

        Close();
        Manager.CloseCurrentPopup();
    }
}

public class StarterPackageNotificationData : GalsaNia.Quatatia.Modules.Notifications.StandardNotificationData
{
    public string Title { get; set; }
    public string Content { get; set; }
    public GalsaNia.Quatatia.Modules.Notifications.PopupPriority Priority { get; set; }
    public bool ShowInForeignPark { get; set; }
    public NotificationDelegate ClickDelegate { get; set; }
    /// <summary>
    /// Always true and has no setter.
    /// </summary>
    public bool ShowWhenWindowOpen { get { return true; } }
    public int Price { get; set; }
    public int Delay { get; set; }
}
