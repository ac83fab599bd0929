/*
 * Test harness that, in Awake, fetches the message bus and builds one sample popup configuration
 * for each NotificationConfigs value. TestNotification publishes a ShowPopupMessage with the
 * sample chosen by NextConfigToUse, and TestEffect publishes a resource-collection effect message.
 * The samples cover a plain standard notice, standard notices with a default price, a premium
 * price and both, a premium single-card purchase, a default-currency card stack purchase, a card
 * sale and an error with long text. Awake has to run before either test method, because both use
 * the bus and TestNotification reads the dictionary Awake fills.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Error;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

public class TesterButton : MonoBehaviour
{
    /// <summary>
    /// Keys of the sample dictionary; CreateNotificationConfigs adds exactly one entry per value.
    /// </summary>
    public enum NotificationConfigs
    {
        StandardSimple1,
        StandardPrice1,
        StandardPrice2,
        StandardPrice3,
        BuyCardPremium,
        BuyCardStack,
        SellCard,
        Error
    }

	/// <summary>
	/// Picked in the inspector; any value works because every key is present.
	/// </summary>
	public NotificationConfigs NextConfigToUse = NotificationConfigs.SellCard;

    private IMessageBus _bus;
    private Dictionary<NotificationConfigs, NotificationConfig> _testConfigs;

    public void Awake()
    {
        // Both test methods depend on _bus, fetched here once per component.
        _bus = ServiceLocator.Instance.GetService<IMessageBus>();
        _testConfigs = CreateNotificationConfigs();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key, so each value may be added only
    /// once here.
    /// </summary>
    private Dictionary<NotificationConfigs, NotificationConfig> CreateNotificationConfigs(List<NotificationConfigs> onlyInclude = null, List<NotificationConfigs> exclude = null)
    {
        var configs = new Dictionary<NotificationConfigs, NotificationConfig>();

        configs.Add(NotificationConfigs.StandardSimple1, new NotificationConfig( typeof(StandardNotification),
            new[] { new NotificationButton("OK", destroySelf: true) },
            new StandardNotificationData() { Title = "\"Titel Kurz\"", Content = "Hallo? Werd ich angezeigt", Icon = null}));

        // Shared by the three price samples; the two prices differ in currency, and StandardPrice3
        // shows both as price and exchange price.
        VOPrice price = new VOPrice(-1, 66, Currency.Default, 5, 66, string.Empty);
        VOPrice exchangePrice = new VOPrice(-1, 99, Currency.Premium, 5, 66, string.Empty);

        configs.Add(NotificationConfigs.StandardPrice1, new NotificationConfig(typeof(StandardNotification),
            new[] { new NotificationButton("OK", destroySelf: true) },
            new StandardNotificationData() { Title = "\"Titel DEFAULT\"", Content = "Hallo? Werd ich angezeigt", Icon = null, Price = price}));

        configs.Add(NotificationConfigs.StandardPrice2, new NotificationConfig(typeof(StandardNotification),
            new[] { new NotificationButton("OK", destroySelf: true) },
            new StandardNotificationData() { Title = "\"Titel PREMIUM\"", Content = "Hallo? Werd ich angezeigt", Icon = null, Price = exchangePrice}));

        configs.Add(NotificationConfigs.StandardPrice3, new NotificationConfig(typeof(StandardNotification),
            new[] { new NotificationButton("OK", destroySelf: true) },
            new StandardNotificationData() { Title = "\"Titel MIXED\"", Content = "Hallo? Werd ich angezeigt", Icon = null, Price = price, ExchangePrice = exchangePrice}));

        // One Balance, 10000 in each currency, serves as the user's money in both purchase
        // samples.
        VOCard dcard = new VOCard();
        Balance balance = new Balance();
        balance.BalanceDefault = 10000;
        balance.BalancePremium = 10000;

        dcard.name = "goose";
        dcard.price = 55;
        dcard.Currency = Currency.Premium;
        dcard.type = CardType.Animal;

        // Title and content pass placeholder names item and stacksize to Loca.Get, each followed
        // by its value, the stack size wrapped in parentheses.
        configs.Add(NotificationConfigs.BuyCardPremium, new NotificationConfig(typeof(BuyCardNotification),
            new[]
            {
                new NotificationButton("   " + Loca.Get("alert_button_ok") + "   "),
                new NotificationButton(Loca.Get("alert_button_cancel"))
            },
            new BuyCardNotificationData() { Title = Loca.Get("popup_buy_card_title", new string[] { "item", dcard.Translation, "stacksize", "(" + dcard.stack_size + ")" }), Content = 
                Loca.Get("popup_buy_card_premium_text", new string[] { "item", dcard.Translation, "stacksize", "(" + dcard.stack_size + ")" }), Card = dcard, UserMoney = balance}));


        // dcard now points to a new card, so the premium sample keeps the goose card while the
        // stack and sell samples both use rye.
        dcard = new VOCard();

        dcard.name = "rye";
        dcard.price = 10;
        dcard.Currency = Currency.Default;
        dcard.stack_size = 5;
        dcard.type = CardType.Plant;

        // With stack_size 5, the stacksize placeholder value becomes "(5)".
        configs.Add(NotificationConfigs.BuyCardStack, new NotificationConfig(typeof(BuyCardNotification),
            new[]
            {
                new NotificationButton("   " + Loca.Get("alert_button_ok") + "   "), 
                new NotificationButton(Loca.Get("alert_button_cancel"))
            },
            new BuyCardNotificationData() { Title = Loca.Get("popup_buy_card_title", new string[] { "item", dcard.Translation, "stacksize", "(" + dcard.stack_size + ")" }), Content = 
                Loca.Get("popup_buy_card_premium_text", new string[] { "item", dcard.Translation, "stacksize", "(" + dcard.stack_size + ")" }), Card = dcard, UserMoney = balance}));

        // Reuses the rye card built for the stack sample.
        configs.Add(NotificationConfigs.SellCard, new NotificationConfig(typeof(SellCardNotification),
            new[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ") },
            new SellCardNotificationData{Card = dcard}));

        // The START and ENDE markers bracket the filler, so text cut off at either end of the
        // popup is easy to spot.
        string longText = "STARTLorem ipsum dolor sit amet, consectetur adipiscing elit. Nullam vel fringilla orci, at imperdiet mauris. Integer vitae risus magna. Nulla non quam ut lacus venenatis congue in et urna. Curabitur est arcu, ultricies sed faucibus iaculis, tempus eget purus. Vivamus in odio tempor, bibendum nunc vel, lobortis velit. Sed posuere tortor mi, non volutpat nisl fermentum malesuada. Maecenas interdum posuere ligula, quis porttitor nibh ultricies id. Donec vel auctor nisi. Praesent placerat tincidunt faucibus. Integer fringilla dictum ipsum quis finibus. Class aptent taciti sociosqu ad litora torquent per conubia nostra, per inceptos himenaeos. Fusce massa tellus, laoreet eu maximus a, accumsan non orci. Fusce ac porta nisi. Nam feugiat risus in risus congue, nec pellentesque tellus sollicitudin. Aliquam auctor vitae nibh ut faucibus. Duis ultrices commodo nunc, at dignissim massa elementum vel.ENDE";
        configs.Add(NotificationConfigs.Error, new NotificationConfig(typeof(ErrorNotification),
            new[] { new NotificationButton("Yo") },
            new ErrorNotificationData {Content = longText, Title = "ErrorError", ShowInForeignPark =  true}));

        return configs;
    }

	public void TestNotification()
    {
        // The indexer would throw KeyNotFoundException for a missing key, but every enum value is
        // added in Awake.
        NotificationConfig notification = _testConfigs[NextConfigToUse];
        _bus.Publish(new ShowPopupMessage(this, notification));
    }

    public void TestEffect()
    {
        ShowEffectMessage msg = new ShowEffectMessage(this, EffectType.MoneyGainEffect);
        msg.EffectTarget = null;
        msg.Amount = 10;
        msg.GameCell = GalsaNia.Core.Game.Cell.Empty;

        VOProductTemplate prod = new VOProductTemplate();
        prod.Id = 101;
        // The icon name is built by concatenation, giving "icon_product_101".
        ShowCollectResourceEffectMessage resMsg = new ShowCollectResourceEffectMessage(this, GalsaNia.Core.Game.Cell.Empty,
            13, IconUtils.GetIcon("icon_product_" + 101), null);
        _bus.Publish(resMsg);
    }
}
