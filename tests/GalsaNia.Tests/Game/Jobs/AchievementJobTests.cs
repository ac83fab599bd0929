/*
 * Runs the decorator achievement end to end: the park starts with the server's decoration count
 * preset, a decoration is placed, and then the client's progress, the reward popup, the balance
 * and the server's own record are checked. ServerAchievement reads that record straight from
 * AchievementService.
 */
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class AchievementJobTests {
    // The decorator achievement (user achievement 401): place 3 decorations (card 103 is one).
    static UserAchievementData ServerAchievement(GameRun game) {
      GetUserAchievementsResponse answer = null;
      game.Service<AchievementService>().getUserAchievements.OnComplete += each => answer = each;
      game.Service<AchievementService>().GetUserAchievements();
      Assert.True(game.RunUntil(() => answer != null));
      return answer.Single();
    }

    [Fact]
    public void PlacingTheLastDecorationCompletesTheAchievementForItsReward() {
      // Two of three decorations are already placed, so this one placement completes the
      // achievement.
      using (var game = ParkJobTests.StartPark(data => data.Replace("\"decorations_placed\": 0", "\"decorations_placed\": 2"))) {
        var achievement = game.Service<IAchievementManager>().GetUserAchievements().Single();
        var balance = game.Service<IBalanceProvider>();
        ShowPopupMessage popup = null;
        // Only popups sent by AchievementManager are kept, so other popups cannot pass the check.
        game.Bus.Subscribe<ShowPopupMessage>(m => { if (m.Sender is AchievementManager) popup = m; });

        ParkJobTests.Place(game, game.Service<ICardManager>().GetCard(103), Cell.GetCell(64, 56));

        Assert.True(game.RunUntil(() => achievement.IsFinished()));
        Assert.NotNull(popup);
        // 5000 at the start plus a reward of 100 gives 5100.
        Assert.Equal(5100, balance.Balance.GetBalance(Currency.Default));
        Assert.True(ServerAchievement(game).WasFinished);
      }
    }

    [Fact]
    public void APlacementShortOfTheTargetLeavesTheAchievementOpen() {
      // One placed already, so this placement brings progress to 2, one short of 3.
      using (var game = ParkJobTests.StartPark(data => data.Replace("\"decorations_placed\": 0", "\"decorations_placed\": 1"))) {
        var achievement = game.Service<IAchievementManager>().GetUserAchievements().Single();
        Assert.Equal(1, achievement.Task.CurrentProgress);

        var mode = ParkJobTests.Place(game, game.Service<ICardManager>().GetCard(103), Cell.GetCell(64, 56));

        // Waits for the server to confirm, then runs one more second (the condition never holds)
        // so that any late completion would show before the asserts.
        Assert.True(game.RunUntil(() => !mode.WaitingForServerConfirmation));
        game.RunUntil(() => false, 1);
        Assert.Equal(2, achievement.Task.CurrentProgress);
        Assert.False(achievement.IsFinished());
        var server = ServerAchievement(game);
        Assert.False(server.WasFinished);
        Assert.Equal(2, server.Progress);
      }
    }
  }
}
