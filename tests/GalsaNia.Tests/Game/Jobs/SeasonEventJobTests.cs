/*
 * Drives the season event through the game's own SeasonEventManager in a started game whose park
 * has been handled, and checks each outcome in the client's state and again on the server, read
 * back through SeasonEventService. Started must come first: it builds the main menu's event button
 * object with its two child objects and returns only after CompleteParkHandledMessage arrives.
 * ServerEvent asks the server anew and expects exactly one event. One test buys the event card
 * twice and redeems the first reward; the other redeems with no progress and expects nothing to
 * change.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class SeasonEventJobTests {
    /// <summary>
    /// Starts the game with the main menu's season event and calendar buttons in the scene.
    /// </summary>
    private static GameRun Started(out SeasonEventButton button) {
      // The game starts before the button exists, and the wait for the handled park follows; the
      // caller owns the returned run and must dispose it.
      var game = new GameRun();
      game.Start();
      button = new GameObject("SeasonEventButtons").AddComponent<SeasonEventButton>();
      button.EventButton = new GameObject("SeasonEventButton");
      button.CalendarButton = new GameObject("CalendarButton");
      var parkHandled = false;
      game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);
      // RunUntil reports whether the condition held in time, so a park that is never handled fails
      // the test here.
      Assert.True(game.RunUntil(() => parkHandled));
      return game;
    }

    private static VOSeasonEvent ServerEvent(GameRun game) {
      List<VOSeasonEvent> answer = null;
      // The answer is set only once the run processes the reply, hence the wait; Single throws
      // unless the server holds exactly one event.
      game.Service<SeasonEventService>().getSeasonalEvents.Call(each => answer = each, null);
      Assert.True(game.RunUntil(() => answer != null));
      return answer.Single();
    }

    [Fact]
    public void TheEventCardIsBoughtTwiceAndItsProgressRedeemedForTheRewardCard() {
      SeasonEventButton button;
      using (var game = Started(out button)) {
        var events = game.Service<SeasonEventManager>();
        var cards = game.Service<ICardManager>();
        var balance = game.Service<IBalanceProvider>();
        var asked = 0;
        // Counts every later request for the event list, so asked staying 0 shows that neither
        // showing the button nor the half second after it fetches the list again.
        game.Service<SeasonEventService>().getSeasonalEvents.OnComplete += each => asked++;
        Assert.True(game.RunUntil(() => button.EventButton.activeSelf));
        // A condition that never holds makes RunUntil just let the game run for the given time,
        // here half a second.
        game.RunUntil(() => false, 0.5);
        Assert.Equal(0, asked);

        // The buy event popup's button, twice (the event card is the flower bed, 103, at 50).
        events.BuyCardPart(103, 1);
        // Card 103 starts at a count of 2 here, and each bought part adds one: 3 after the first
        // buy, 4 after the second.
        Assert.True(game.RunUntil(() => cards.GetCard(103).Count == 3));
        events.BuyCardPart(103, 1);
        Assert.True(game.RunUntil(() => cards.GetCard(103).Count == 4));
        // Paid at the price the popup shows: the card's.
        Assert.Equal(5000 - 2 * cards.GetCard(103).Price.Price, balance.Balance.GetBalance(Currency.Default));
        // Bought up: the button goes.
        Assert.False(button.EventButton.activeSelf);
        // Progress counts the parts bought, one per call: 2 after two buys.
        Assert.Equal(2, events.GetEvent.Progress);

        // The choose reward popup's button on the first reward, at 2 (the rewards come sorted by target).
        Assert.Equal(new[] { 2, 4 }, events.GetEvent.Rewards.Select(reward => reward.Target));
        // With targets 2 and 4, the first reward needs progress 2, which the two buys just
        // reached.
        events.RedeemReward(events.GetEvent.Rewards.First());

        Assert.True(game.RunUntil(() => cards.GetCard(114).Count == 1));
        // Redeeming spends the progress, from 2 back to 0, while the server keeps the bought total
        // at 2.
        Assert.Equal(0, events.GetEvent.Progress);
        var server = ServerEvent(game);
        Assert.Equal(new[] { 2, 0 }, new[] { server.BuyableCards[0].BoughtAmountTotal, server.Progress });
        Assert.Equal(1, CardSaleJobTests.ServerCount(game, 114));
        Assert.Equal(4, CardSaleJobTests.ServerCount(game, 103));
      }
    }

    [Fact]
    public void ARewardBeyondTheProgressIsRefused() {
      SeasonEventButton button;
      using (var game = Started(out button)) {
        var events = game.Service<SeasonEventManager>();

        // Progress is 0 right after the start, below the first reward's target of 2.
        events.RedeemReward(events.GetEvent.Rewards.First());

        // No reply is awaited since none should change anything; the half second lets any request
        // finish before the checks.
        game.RunUntil(() => false, 0.5);
        Assert.Equal(0, game.Service<ICardManager>().GetCard(114).Count);
        Assert.Equal(0, ServerEvent(game).Progress);
        Assert.Equal(0, CardSaleJobTests.ServerCount(game, 114));
      }
    }
  }
}
