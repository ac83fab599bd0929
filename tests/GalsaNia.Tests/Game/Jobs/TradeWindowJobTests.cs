/*
 * Tests of the trade window: offering card parts in trade slots, choosing the parts from the
 * selection lists, an offer refused because its slot is taken, paging the slot overview, and
 * speeding up a slot's cooldown after its offer is canceled. The window and its panels are built
 * with the Scene helper. The tests call the window's methods in the order its buttons would and
 * confirm each price popup by clicking the first button of the last popup shown. Slots are fetched
 * again from the server through Slots, and the part counts and premium balance are then checked on
 * both the client and the server.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.CardParts;
using GalsaNia.Quatatia.Modules.CardParts.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Modules.Trade.Messages;
using GalsaNia.Quatatia.Modules.Trade.Payment;
using GalsaNia.Quatatia.Modules.Trade.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class TradeWindowJobTests {
    /// <summary>
    /// Opens the trade window once the park's trade right has come. Its panels' own screens are
    /// not built: they stay under an inactive object and only their selections are used.
    /// </summary>
    private static TradeWindow OpenTradeWindow(GameRun game) {
      // The window is built only after the park data reports that trading is allowed.
      Assert.True(game.RunUntil(() => game.Service<IInstanceManager>().Own.ParkManager.ParkData.CanTrade));
      var window = Scene.Build<TradeWindow>();
      // Parenting the panels under an inactive object keeps them inactive in the hierarchy, even
      // though Scene.Build leaves objects that have a parent active.
      var panels = new GameObject("panels");
      panels.SetActive(false);
      window.PartsOverview = Scene.Build<PartsOverviewViewModel>(panels.transform);
      window.SlotSelection = Scene.Build<TradeSlotSelection>(panels.transform);
      window.TradeSelection = Scene.Build<TradeSelection>(panels.transform);
      window.TradeAcceptSelection = Scene.Build<TradeAcceptViewModel>(panels.transform);
      window.TradePartnerSelection = Scene.Build<TradePartnerSelectionViewModel>(panels.transform);
      window.OffersOverview = Scene.Build<OffersOverviewViewModel>(panels.transform);
      // The window is activated only after all its panel fields have been set.
      window.gameObject.SetActive(true);
      return window;
    }

    /// <summary>
    /// Subscribes before refreshing, then waits for the changed message so that TradeSlots holds
    /// the server's current slots; the flag is local to each call.
    /// </summary>
    private static IEnumerable<VOTradeSlot<ICard>> Slots(GameRun game) {
      var trade = game.Service<ITradeManager<ICard>>();
      var changed = false;
      game.Bus.Subscribe<TradeSlotsChangedMessage>(m => changed = true);
      trade.RefreshTradeSlots();
      Assert.True(game.RunUntil(() => changed));
      return trade.TradeSlots;
    }

    /// <summary>
    /// Offers the player's cow part for a pig part in the trade slot and confirms the price.
    /// </summary>
    private static void Offer(GameRun game, TradeWindow window, VOTradeSlot<ICard> slot, List<ShowPopupMessage> popups) {
      var parts = game.Service<ICardPartManager>();
      // The steps follow the window's flow: show the slot panel and pick a slot, then show the
      // trade panel and pick the two parts.
      window.ShowTradeSlotSelection();
      window.SlotSelection.SelectedTradeSlot = slot;
      window.ShowTradeSelection();
      // Part 109 is the player's cow part and 121 the pig part asked for, as the names checked in
      // the tests show.
      window.TradeSelection.OwnCard = parts.GetCard(109);
      window.TradeSelection.RequestedCard = parts.GetCard(121);
      // Trade shows a price popup; the popups list must already be collecting, so that Last is
      // that popup and Click presses its first button to confirm.
      window.Trade();
      Popup.Click(popups.Last(), 0);
    }

    [Fact]
    public void TwoCardPartsAreOfferedInTheTradeWindowsFreeSlots() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        var inserted = 0;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<TradeOfferInserted>(m => inserted++);
        var window = OpenTradeWindow(game);
        // The test needs at least two slots that hold no offer.
        var free = Slots(game).Where(each => each.Offer == null).ToList();

        Offer(game, window, free[0], popups);
        Assert.True(game.RunUntil(() => inserted == 1));
        Offer(game, window, free[1], popups);
        Assert.True(game.RunUntil(() => inserted == 2));

        // The player starts with two cow parts, so two offers leave none, both on the client and
        // on the server.
        Assert.Equal(0, game.Service<ICardManager>().GetCard(109).Count);
        Assert.Equal(0, CardSaleJobTests.ServerCount(game, 109));
        // Each offer costs 5 premium: 100 - 2 * 5 = 90.
        Assert.Equal(100 - 2 * 5, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        // Slots are matched by Id because Slots returns the freshly fetched list.
        var offered = Slots(game).Where(each => free.Any(f => f.Id == each.Id)).Select(each => each.Offer).ToList();
        Assert.All(offered, each => Assert.Equal("cow_part", each.Offer.name));
        Assert.All(offered, each => Assert.Equal("pig_part", each.Request.name));
        // The trade went through without a feature-unlock popup appearing.
        Assert.DoesNotContain(popups, each => each.Data.Title == "popup_unlock_feature_title");
      }
    }

    /// <summary>
    /// The trade selection as the window's prefab holds it: the player's parts in the left list,
    /// the parts to ask for in the right one.
    /// </summary>
    private static TradeSelection ShowSelection(TradeWindow window) {
      // The item prefabs sit under an inactive object, so that only the copies the lists create
      // are shown.
      var selection = window.TradeSelection;
      var prefabs = new GameObject("prefabs");
      prefabs.SetActive(false);
      var own = Scene.Build<CardPartDetailViewModel>(prefabs.transform);
      own.ProgressBar = Scene.Build<ProgressBar>(own.transform);
      own.CardImage = Scene.Build<CardImage>(own.transform);
      selection.SwipeListConfigLeft = List(selection, own);
      var asked = Scene.Build<CardPartSelectionViewModel>(prefabs.transform);
      asked.CardImage = Scene.Build<CardImage>(asked.transform);
      selection.SwipeListConfigRight = List(selection, asked);
      selection.transform.SetParent(window.transform, false);
      // Loaded with the scene (its lists start on the first frame) and shown when the player picks a slot.
      window.ShowTradeSelection();
      PlayerLoop.Frame(1f);
      // Hiding and showing again runs the show path a second time, now with lists that have
      // already started.
      selection.Hide();
      window.ShowTradeSelection();
      return selection;
    }

    /// <summary>
    /// A swipe list under its owner whose item prefab is the given inactive object, showing up to
    /// 20 items on a page.
    /// </summary>
    private static SwipeListConfig List(Component owner, Component item) {
      var list = Scene.Build<SwipeListConfig>(owner.transform);
      list.ContentWrapper = BoosterWindowJobTests.Part<UpdatableWrapContent>(list);
      list.ItemPrefab = item.gameObject;
      list.ItemsPerPage = 20;
      return list;
    }

    [Fact]
    public void ThePartsToGiveAndToAskForAreChosenByAClickAndOffered() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        var inserted = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<TradeOfferInserted>(m => inserted = true);
        var window = OpenTradeWindow(game);
        window.SlotSelection.SelectedTradeSlot = Slots(game).First(each => each.Offer == null);
        var selection = ShowSelection(window);
        CardPartDetailViewModel cow = null;
        CardPartSelectionViewModel pig = null;
        // The condition stores the found items while it waits for the lists to create them: cow
        // 109 on the left and pig 121 on the right; because of &&, the pig is only looked for once
        // the cow has been found.
        Assert.True(game.RunUntil(() => (cow = selection.GetComponentsInChildren<CardPartDetailViewModel>().FirstOrDefault(each => each.Card != null && each.Card.Id == 109)) != null
                                        && (pig = selection.GetComponentsInChildren<CardPartSelectionViewModel>().FirstOrDefault(each => each.Card != null && each.Card.Id == 121)) != null));

        cow.Selected();
        pig.Select();

        // The continue button becomes usable once a part has been chosen on each side.
        Assert.True(game.RunUntil(() => selection.ContinueButton.interactable));
        Assert.True(cow.SelectedState.activeSelf);
        Assert.True(pig.Selected);
        window.Trade();
        Popup.Click(popups.Last(), 0);
        Assert.True(game.RunUntil(() => inserted));
        // One of the two cow parts was offered, so one is left.
        Assert.Equal(1, game.Service<ICardManager>().GetCard(109).Count);
      }
    }

    [Fact]
    public void AnOfferIntoATakenSlotIsRefusedAndKeepsTheCard() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        var inserted = false;
        var failed = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<TradeOfferInserted>(m => inserted = true);
        game.Bus.Subscribe<PaymentFailMessage<InsertTradeOfferResponse>>(m => failed = true);
        var window = OpenTradeWindow(game);
        // The same slot is used twice: the first offer fills it and the second finds it taken.
        var slot = Slots(game).First();
        Offer(game, window, slot, popups);
        Assert.True(game.RunUntil(() => inserted));

        Offer(game, window, slot, popups);

        Assert.True(game.RunUntil(() => failed));
        // The refused offer takes no part, neither on the client nor on the server.
        Assert.Equal(1, game.Service<ICardManager>().GetCard(109).Count);
        Assert.Equal(1, CardSaleJobTests.ServerCount(game, 109));
      }
    }

    /// <summary>
    /// The trade window's slot overview, its list of slots as the window's prefab holds it.
    /// </summary>
    private static TradeSlotSelection ShowSlots(TradeWindow window, int slotsPerPage = 3) {
      // The slot prefab is built without a parent, so it starts inactive and only the list's
      // copies of it show.
      var list = window.SlotSelection;
      list.TradeWindow = window;
      list.PagedListConfig = Scene.Build<PagedListConfig>(list.transform);
      list.PagedListConfig.ItemsPerPage = slotsPerPage;
      list.PagedListConfig.Pager = Scene.Build<PagerViewModel>(list.transform);
      var slot = Scene.Build<TradeSlotViewModel>();
      slot.OfferCardImage = Scene.Build<CardImage>(slot.transform);
      slot.RequestCardImage = Scene.Build<CardImage>(slot.transform);
      list.PagedListConfig.ItemPrefab = slot.gameObject;
      list.transform.SetParent(window.transform, false);
      window.ShowTradeSlotsOverview();
      return list;
    }

    [Fact]
    public void TheNextPageShowsTheThirdSlotAlone() {
      // Clones the second slot of the seed data as a third one with its own id and identifier,
      // which gives three slots.
      using (var game = GameRun.Started(new GameRun(data => {
        var json = JObject.Parse(data);
        var third = (JObject)json["trade"]["slots"][1].DeepClone();
        third["Id"] = 3;
        third["Identifier"] = "trade_slot_3";
        ((JArray)json["trade"]["slots"]).Add(third);
        return json.ToString();
      }))) {
        var window = OpenTradeWindow(game);
        // With two slots a page, the first page shows slots 1 and 2 and the next page slot 3
        // alone.
        var list = ShowSlots(window, 2);
        Assert.True(game.RunUntil(() => list.GetComponentsInChildren<TradeSlotViewModel>().Count(each => each.TradeSlot != null) == 2));

        list.PagedListConfig.Pager.OnNextPage();
        // The condition is always false, so this only runs the game for a fixed span of 2, and its
        // result is ignored.
        game.RunUntil(() => false, 2);

        // GetComponentsInChildren skips inactive objects by default, so Single finds the only slot
        // view that is still shown.
        Assert.Equal(3, list.GetComponentsInChildren<TradeSlotViewModel>().Single().TradeSlot.Id);
      }
    }

    [Fact]
    public void ASlotCoolingDownAfterItsOfferIsCanceledIsSpedUpForTheShownPremium() {
      using (var game = GameRun.Started(new GameRun())) {
        var popups = new List<ShowPopupMessage>();
        var inserted = false;
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        game.Bus.Subscribe<TradeOfferInserted>(m => inserted = true);
        var window = OpenTradeWindow(game);
        Offer(game, window, Slots(game).First(), popups);
        Assert.True(game.RunUntil(() => inserted));
        var list = ShowSlots(window);
        TradeSlotViewModel slot = null;
        Assert.True(game.RunUntil(() => (slot = list.GetComponentsInChildren<TradeSlotViewModel>().FirstOrDefault(each => each.TradeSlot.Offer != null)) != null));

        // Cancel shows a confirmation popup, and the click confirms it.
        slot.Cancel();
        Popup.Click(popups.Last(), 0);

        // The slot cools down for the data's ten minutes: one premium a minute left.
        Assert.True(game.RunUntil(() => slot.Cooldown.activeSelf && slot.TradeSlot.Offer.State == "canceled"));
        // The cancel gives the cow part back, so the count returns to two.
        Assert.Equal(2, game.Service<ICardManager>().GetCard(109).Count);
        // Finishing the cooldown early asks for premium in a popup, whose first button accepts the
        // price.
        slot.OnFinishCooldown();
        Assert.Equal(10, ((StandardNotificationData)popups.Last().Data).Price.Price);
        Popup.Click(popups.Last(), 0);

        var balance = game.Service<IBalanceProvider>();
        // 100 - 5 for the offer - 10 for the speed-up = 85 premium.
        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Premium) == 100 - 5 - 10));
        // After the speed-up, the server's slot no longer holds the canceled offer.
        Assert.Null(Slots(game).Single(each => each.Id == slot.TradeSlot.Id).Offer);
      }
    }
  }
}
