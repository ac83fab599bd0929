using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.ActionReward;
using GalsaNia.Quatatia.Modules.ActionReward.DataTransfer;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class RewardJobTests {
    /// <summary>
    /// The main menu as the scene holds it, with its buttons.
    /// </summary>
    internal static MainMenu MainMenu() {
      var menu = new GameObject("MainMenu").AddComponent<MainMenu>();
      menu.WorkerButton = new GameObject("WorkerButton").AddComponent<Button>();
      menu.StarterPackageButton = new GameObject("StarterPackageButton").AddComponent<Button>();
      menu.FirstPaymentItemButton = new GameObject("FirstPaymentItemButton").AddComponent<Button>();
      menu.TreasureChestButton = new GameObject("TreasureChestButton").AddComponent<Button>();
      return menu;
    }

    [Fact]
    public void TheLevelUpPreviewShowsWhatTheNextLevelUnlocksAndIsKept() {
      // At level 6 the pig (card 113) is what the next level unlocks.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"level\": 5,", "\"level\": 6,").Replace("\"xp\": 1050", "\"xp\": 1500")))) {
        var previews = new List<LevelUpPreviewNotificationData>();
        game.Bus.Subscribe<ShowPopupMessage>(m => { if (m.Data is LevelUpPreviewNotificationData) previews.Add((LevelUpPreviewNotificationData)m.Data); });

        var menu = MainMenu();
        menu.OnLevelBarClicked();

        Assert.True(game.RunUntil(() => previews.Any()));
        Assert.Equal(new[] { 6, 7 }, new[] { previews[0].PreviewRewards.OldLevel, previews[0].PreviewRewards.NewLevel });
        Assert.Equal(new[] { 113 }, previews[0].PreviewRewards.Cards.Select(card => card.Id));
        // Opened again on the same level, it shows from the cache at once.
        menu.OnLevelBarClicked();
        Assert.Equal(2, previews.Count);
      }
    }

    [Fact]
    public void ALevelUpByATaskShowsItsPopupAndTheTaskIsDone() {
      // The money task (one collection here) brings 10 xp, which reach level 6 at 1500 xp.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"xp\": 1050", "\"xp\": 1490").Replace("\"collectmoney:100\"", "\"collectmoney:1\"")))) {
        var popups = new List<ShowPopupMessage>();
        game.Bus.Subscribe<ShowPopupMessage>(popups.Add);
        var tasks = game.Service<IMiniTaskManager>();

        MainMenu();
        TaskJobTests.CollectTheBakery(game);

        Assert.True(game.RunUntil(() => popups.Any(m => m.Data is LevelUpNotificationData)));
        Assert.Equal(6, ((LevelUpNotificationData)popups.First(m => m.Data is LevelUpNotificationData).Data).LevelRewards.NewLevel);
        Assert.Equal(6, game.Service<IUserLevelProvider>().Level.Level);
        // What follows the level-up: the task is done, its popup shows and the next tasks are taken up.
        Assert.True(game.RunUntil(() => popups.Any(m => m.PopupType == typeof(RewardNotification))));
        Assert.Equal(new[] { 2, 3, 4 }, tasks.GetUserTasks().Select(each => each.TaskTemplate.Id).OrderBy(id => id));
        List<UserTaskAndProgress> server = null;
        game.Service<TaskService>().getUserTasksAndProgress.Call(answer => server = answer, null);
        Assert.True(game.RunUntil(() => server != null));
        Assert.Equal(new[] { 2, 3, 4 }, server.Select(each => each.UserTask.TaskId).OrderBy(id => id));
      }
    }

    /// <summary>
    /// The scene's popup root, holding the treasure chest's popup as its prefab would.
    /// </summary>
    private static TreasureTeaserPopup TreasurePopup() {
      var popups = new GameObject("Popups").AddComponent<PopupManager>();
      popups.ModalOverlay = new GameObject("ModalOverlay").AddComponent<Image>();
      var popup = new GameObject("TreasureTeaserPopup");
      popup.transform.SetParent(popups.transform, false);
      popup.SetActive(false);
      return popup.AddComponent<TreasureTeaserPopup>();
    }

    [Fact]
    public void TheTreasureChestPaysOnce() {
      using (var game = new GameRun()) {
        // The main menu is in the scene from the start.
        game.Start();
        var menu = MainMenu();
        var parkHandled = false;
        game.Bus.Subscribe<CompleteParkHandledMessage>(m => parkHandled = true);
        Assert.True(game.RunUntil(() => parkHandled));
        Assert.True(menu.TreasureChestButton.gameObject.activeSelf);
        var popup = TreasurePopup();
        var balance = game.Service<IBalanceProvider>();

        menu.OnTreasureChestButtonClicked();
        Assert.True(popup.gameObject.activeSelf);
        popup.OnRetrieveButtonClicked();

        Assert.True(game.RunUntil(() => !menu.TreasureChestButton.gameObject.activeSelf));
        // It pays its reward, money:500.
        Assert.True(game.RunUntil(() => balance.Balance.GetBalance(Currency.Default) == 5500));
        // Again, the server refuses what is picked up.
        game.Service<ICardManager>().PickupConditionReward(2);
        GetConditionRewardsResponse server = null;
        game.Service<ActionRewardService>().getConditionRewards.Call(answer => server = answer, null);
        Assert.True(game.RunUntil(() => server != null));
        Assert.Equal(1, server.Single(reward => reward.Id == 2).Retrieved);
        balance.RefreshBalance();
        game.RunUntil(() => false, 0.5);
        Assert.Equal(5500, balance.Balance.GetBalance(Currency.Default));
      }
    }
  }
}
