/*
 * Checks the friend feature flag of the account settings through ISettingsManager, comparing the
 * client's flag with what UserService.getAccountSettings returns from the server, and checks that
 * the settings window's legal buttons open their pages. The second test edits the start data so
 * the feature starts off and the username is not validated, then expects an error popup with both
 * flags still false. The link test captures console output, where the opened pages show up as
 * lines, and restores the console in a finally block.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Settings.Scripts;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.User.DataTransfer;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class SettingsJobTests {
    /// <summary>
    /// The account settings as the server now holds them, read through the game's own user service.
    /// </summary>
    private static GetAccountSettingsResponse ServerSettings(GameRun game) {
      GetAccountSettingsResponse settings = null;
      // The callback fills settings only as the run processes the reply, so the wait follows.
      game.Service<UserService>().getAccountSettings.Call(answer => settings = answer, null);
      Assert.True(game.RunUntil(() => settings != null));
      return settings;
    }

    [Fact]
    public void TheFriendFeatureIsTurnedOff() {
      using (var game = GameRun.Started(new GameRun())) {
        var settings = game.Service<ISettingsManager>();
        Assert.True(settings.Settings.FriendFeatureEnabled);

        settings.ChangeFriendFeatureEnabled(false);

        Assert.True(game.RunUntil(() => !settings.Settings.FriendFeatureEnabled));
        Assert.False(ServerSettings(game).FriendFeatureEnabled);
      }
    }

    [Fact]
    public void TurningTheFriendFeatureOnWithoutAValidatedNameIsRefusedAndLeavesTheFlag() {
      using (var game = GameRun.Started(new GameRun(data => data
          .Replace("\"friend_feature_enabled\": true", "\"friend_feature_enabled\": false")
          .Replace("\"username_validated\": true", "\"username_validated\": false")))) {
        var settings = game.Service<ISettingsManager>();
        var refused = false;
        // |= keeps refused true once an error popup came, so later popups can't reset it; error
        // popups arrive as a kind of ShowPopupMessage.
        game.Bus.Subscribe<ShowPopupMessage>(m => refused |= m is ShowErrorMessage);

        settings.ChangeFriendFeatureEnabled(true);

        Assert.True(game.RunUntil(() => refused));
        // Waiting for the refusal first makes sure the flag is read after the server's answer, not
        // before the request.
        Assert.False(settings.Settings.FriendFeatureEnabled);
        Assert.False(ServerSettings(game).FriendFeatureEnabled);
      }
    }

    [Fact]
    public void TheLegalLinksOpenTheirAddresses() {
      using (var game = GameRun.Started(new GameRun())) {
        var window = new GameObject("SettingsWindow").AddComponent<SettingsWindow>();
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        // Console output goes to a StringWriter so the lines the four clicks write can be read
        // back; finally restores the original writer even if a click throws.
        System.Console.SetOut(log);
        try {
          window.OnAGBClick();
          window.OnImprintClick();
          window.OnPrivacyClick();
          window.OnSupport();
        } finally {
          System.Console.SetOut(console);
        }

        // The four lines must appear in click order, each trimmed of whitespace such as a carriage
        // return left by splitting on newline.
        Assert.Equal(new[] { "terms", "imprint", "privacy", "support" }.Select(page => "Application.OpenURL: https://galsania.example.invalid/" + page),
          log.ToString().Split('\n').Where(line => line.StartsWith("Application.OpenURL")).Select(line => line.Trim()));
      }
    }
  }
}
