/*
 * Tests of changing the player's name and of the level highscore, on the default game data.
 * ChangeName calls the manager method the name popup uses and waits for the UserNameChangedMessage
 * carrying the server's response. Each call adds a new subscription, and each one only sets its
 * own call's answer.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Highscores;
using GalsaNia.Quatatia.Modules.Highscores.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class UserJobTests {
    /// <summary>
    /// What the change name popup's submit button does (TutorialProvider.OnChangeNameSubmit).
    /// </summary>
    private static ChangeUserNameResponse ChangeName(GameRun game, string name) {
      ChangeUserNameResponse answer = null;
      game.Bus.Subscribe<UserNameChangedMessage>(m => answer = m.Response);
      ((UserManager)game.Service<IUserManager>()).ChangeUserName(name);
      Assert.True(game.RunUntil(() => answer != null));
      return answer;
    }

    [Fact]
    public void AFreeNameBecomesThePlayersName() {
      using (var game = GameRun.Started(new GameRun())) {
        // A name no one has is accepted, stored on the user and marked validated in the settings.
        Assert.True(ChangeName(game, "Farmer Joe").Success);

        Assert.Equal("Farmer Joe", game.Service<IUserManager>().User.Username);
        Assert.True(game.Service<ISettingsManager>().Settings.UsernameValidated);
        // The server keeps it: the same name again is refused as the name the player has.
        Assert.Equal(ChangeUserNameResponse.CHANGE_NAME_STATE_SAME_NAME, ChangeName(game, "Farmer Joe").State);
      }
    }

    [Fact]
    public void AFriendsNameIsRefusedAndThePlayerKeepsTheirs() {
      using (var game = GameRun.Started(new GameRun())) {
        // A name a friend already has is refused with CHANGE_NAME_STATE_USER_EXISTS.
        var answer = ChangeName(game, "Anna");

        Assert.False(answer.Success);
        Assert.Equal(ChangeUserNameResponse.CHANGE_NAME_STATE_USER_EXISTS, answer.State);
        // Unvalidated, the game shows its placeholder and asks for a name again.
        Assert.NotEqual("Anna", game.Service<IUserManager>().User.Username);
        Assert.False(game.Service<ISettingsManager>().Settings.UsernameValidated);
        Assert.False(game.Service<ISettingsManager>().Settings.FriendFeatureEnabled);
        // The player still has the data file's name, so asking for it again gives the same-name
        // state.
        Assert.Equal(ChangeUserNameResponse.CHANGE_NAME_STATE_SAME_NAME, ChangeName(game, "Farmer").State);
      }
    }

    [Fact]
    public void TheLevelHighscoreRanksThePlayerAmongTheFriendsByXp() {
      using (var game = GameRun.Started(new GameRun())) {
        var highscores = game.Service<IHighscoreManager>();
        var retrieved = false;
        // Several highscore types may be retrieved; |= keeps retrieved true once the level one
        // arrives.
        game.Bus.Subscribe<HighscoreRetrievedMessage>(m => retrieved |= m.HighscoreType == HighscoreType.Level);

        highscores.RetrieveHighscore(false);

        Assert.True(game.RunUntil(() => retrieved));
        var entries = highscores.GetHighScoreResult<VOHighscoreLevelEntry>(HighscoreType.Level).entries;
        // Ordered by rank, the player is second of three, checked below as rank 2, score 1050 and
        // level 5.
        Assert.Equal(new[] { "Anna", "Farmer", "Ben" }, entries.OrderBy(each => each.Rank).Select(each => each.UserName));
        var player = entries.Single(each => each.UserName == "Farmer");
        Assert.Equal(new[] { 2, 1050, 5 }, new[] { player.Rank, player.Score, player.Level });
      }
    }
  }
}
