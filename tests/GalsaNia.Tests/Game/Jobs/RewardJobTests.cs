using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Rewards;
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
      // At level 4 the pig (card 113) is what the next level unlocks.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"level\": 3,", "\"level\": 4,").Replace("\"xp\": 350", "\"xp\": 600")))) {
        var previews = new List<LevelUpPreviewNotificationData>();
        game.Bus.Subscribe<ShowPopupMessage>(m => { if (m.Data is LevelUpPreviewNotificationData) previews.Add((LevelUpPreviewNotificationData)m.Data); });

        var menu = MainMenu();
        menu.OnLevelBarClicked();

        Assert.True(game.RunUntil(() => previews.Any()));
        Assert.Equal(new[] { 4, 5 }, new[] { previews[0].PreviewRewards.OldLevel, previews[0].PreviewRewards.NewLevel });
        Assert.Equal(new[] { 113 }, previews[0].PreviewRewards.Cards.Select(card => card.Id));
        // Opened again on the same level, it shows from the cache at once.
        menu.OnLevelBarClicked();
        Assert.Equal(2, previews.Count);
      }
    }

    [Fact]
    public void ALevelUpShowsItsPopup() {
      // The ripe field's harvest (3 xp) reaches level 4 at 600 xp.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"xp\": 350", "\"xp\": 597")))) {
        LevelUpNotificationData popup = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => { if (m.Data is LevelUpNotificationData) popup = (LevelUpNotificationData)m.Data; });

        MainMenu();
        TaskJobTests.HarvestTheRipeField(game);

        Assert.True(game.RunUntil(() => popup != null));
        Assert.Equal(4, popup.LevelRewards.NewLevel);
        Assert.Equal(4, game.Service<IUserLevelProvider>().Level.Level);
        GetLevelInfoResponse server = null;
        game.Service<UserService>().getLevelInfo.Call(answer => server = answer, null);
        Assert.True(game.RunUntil(() => server != null));
        Assert.Equal(4, server.Level);
      }
    }
  }
}
