/*
 * Builds the shop, wishing-well and advert-popup windows in code as hidden GameObjects, wired with
 * the parts their scripts reach for. It then runs games whose starting data is rewritten to add an
 * advert notification, and in the second test to turn decoration 51 into a wishing well. The tests
 * check three things: closing the current popup hides the advert and its background, the advert's
 * link opens the shop listing cards 103 and 114, and a confirmed well donation closes the well
 * window and charges the balance. Window state is judged by each GameObject's activeSelf.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Modules.Cards.ViewModels;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Wonder;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GalsaNia.Tests.Game.Jobs.BoosterWindowJobTests;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>The windows the scene holds, opened and closed as the game navigates.</summary>
  public class WindowJobTests {
    /// <summary>
    /// The trailing comma lets the entry be spliced directly after the opening bracket of the
    /// notifications array, ahead of whatever entries were already there.
    /// </summary>
    const string Advert = "{\"Id\": 2, \"Type\": 310, \"Params\": {\"title\": \"Deko\", \"body\": \"Neu\", \"advert_background\": \"bg.png\", \"advert_button\": \"button.png\", \"advert_linktarget\": \"ShopWindow/32/0\", \"advert_bgcolor\": \"#ffffff\"}},";

    /// <summary>The shop window and the parts its code reaches for, hidden as the scene holds it.</summary>
    static ShopWindow SceneShop() {
      var window = new GameObject("ShopWindow", typeof(RectTransform));
      // Hidden, so an active shop later proves the link opened it.
      window.SetActive(false);
      var shop = window.AddComponent<ShopWindow>();
      shop.CardSelection = Part<CardViewModel>(shop).gameObject;
      shop.SwipeListConfig = Part<SwipeListConfig>(shop);
      shop.SwipeListConfig.ItemsPerPage = 20;
      shop.SwipeListConfig.ContentWrapper = Part<UpdatableWrapContent>(shop);
      shop.CardToggleGroup = Part<ToggleGroupExpanded>(shop);
      shop.SubCategories = Part<RectTransform>(shop).gameObject;
      shop.TempDecoTab = Part<RectTransform>(shop).gameObject;
      shop.LibraryFilters = Part<CardFilterList>(shop);
      shop._buttonAnimator = Part<Animator>(shop);
      return shop;
    }

    static WishingWellWindow SceneWell() {
      var window = new GameObject("WishingWellWindow", typeof(RectTransform));
      window.SetActive(false);
      var well = window.AddComponent<WishingWellWindow>();
      well.StateUsable = Part<RectTransform>(well);
      well.CategoryHeadline = Part<Text>(well);
      well.BuffAmount = Part<Text>(well);
      well.BuffCost = Part<Text>(well);
      well.Cooldown = Part<Text>(well);
      well.BuyBuff = Part<Button>(well);
      well.Slider = Part<Slider>(well);
      // The window gets a single tab, for XP donations, and it starts switched on.
      well.Tabs = new[] { new WishingWellWindow.WishingWellTab { Toggle = Part<Toggle>(well), DonationType = WishingDonationType.Xp } };
      well.Tabs[0].Toggle.isOn = true;
      return well;
    }

    [Fact]
    public void AnAdvertClosedByTheCloseMessageHidesItsBackground() {
      // Adds the advert at the front of the starting notifications before the run is started.
      using (var game = new GameRun(data => data.Replace("\"notifications\": [", "\"notifications\": [" + Advert))) {
        game.Start();
        // The popup layer as the scene holds it, with the advert popup the manager shows.
        var manager = new GameObject("PopupManager").AddComponent<PopupManager>();
        manager.ModalOverlay = Part<Image>(manager);
        var advert = Scene.Build<AdvertPopup>(manager.transform);
        advert.gameObject.SetActive(false);
        // The background is switched off first, so it becoming active proves the manager showed
        // the advert.
        advert.Background.SetActive(false);
        Assert.True(game.RunUntil(() => advert.Background.activeSelf));

        // The one close message has to hide both the background and the popup itself.
        game.Bus.Publish(new CloseCurrentPopupMessage(this));

        Assert.False(advert.Background.activeSelf);
        Assert.False(advert.gameObject.activeSelf);
      }
    }

    [Fact]
    public void TheAdvertsShopLinkAndTheWellsButtonOpenTheirWindowsWithTheirActions() {
      // The park's decoration 51 a wishing well (prototype 3), and an advert for the decorations.
      using (var game = new GameRun(data => Regex.Replace(data, "(\"id\": 51,\\s*\"decoration_id\": )1", "${1}3").Replace("\"notifications\": [", "\"notifications\": [" + Advert))) {
        // Both windows are built hidden before Start, so their later activeSelf shows that the
        // game opened them.
        var shop = SceneShop();
        var wellWindow = SceneWell();
        ShowPopupMessage advert = null;
        game.Start();
        // Keeps the latest popup that carries news data and ignores any other popup.
        game.Bus.Subscribe<ShowPopupMessage>(m => advert = m.Data is NewsNotificationData ? m : advert);
        Assert.True(game.RunUntil(() => advert != null));

        // The advert popup's button (AdvertPopup.OnOkay) follows its link.
        game.Service<NewsManager>().OpenAdvertPopup(((NewsNotificationData)advert.Data).TargetWindow);

        Assert.True(shop.gameObject.activeSelf);
        // The shop's list reaches the cards through its content provider, so the cast exposes what
        // is shown.
        var shown = (SwipeListContentProvider<ShopCardViewModel, ShopCard>)shop.SwipeListConfig.ContentWrapper.DataProvider;
        // Sorting the ids makes the check independent of the listing order.
        Assert.Equal(new[] { 103, 114 }, shown.GetSubset(0).Select(each => each.Card.Id).OrderBy(id => id));

        // The well's context-menu button opens its window; a donation there closes it.
        var well = game.Service<IInstanceManager>().Own.EntityManager.GetEntities().Single(each => each.HasModule<WishingWellModule>());
        well.GetModule<WishingWellModule>().GetButtons().Single(b => b.Icon == "icon_wishingwell").ClickDelegate(null);
        Assert.True(wellWindow.gameObject.activeSelf);
        ShowPopupMessage confirmation = null;
        var used = false;
        // Subscribed only after the well opens, so confirmation ends up holding the popup the
        // donation raises.
        game.Bus.Subscribe<ShowPopupMessage>(m => confirmation = m);
        game.Bus.Subscribe<PaymentSuccessMessage<UseWishingWellResponse>>(m => used = true);
        wellWindow.IncreaseCosts();
        wellWindow.Donate();
        // Clicking the confirmation popup lets the payment go through; used turns true once it
        // succeeds.
        Popup.Click(confirmation);

        Assert.True(game.RunUntil(() => used));
        Assert.False(wellWindow.gameObject.activeSelf);
        Assert.Equal(4000, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        // The range allows up to ten seconds between the cooldown starting and this read.
        Assert.InRange(ParkJobTests.ServerPark(game).decoration.Single(each => each.id == 51).cooldown_expires_delta.GetRemainingSeconds(), 59990, 60000);
      }
    }
  }
}
