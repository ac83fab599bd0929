/*
 * Builds the statistics window and its park panel from new objects, then checks the numbers the
 * panel shows, the achievement highscore lists and an achievement task's progress. Window fills
 * the StatisticSlot and Text fields of AchievementStatistics by reflection and gives one trophy
 * slot per AchievementQuality value. AchievementHighscore asks IHighscoreManager for the list,
 * waits for a HighscoreRetrievedMessage of the achievement type, then reads the stored result.
 */
using System;
using System.Linq;
using GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Highscores;
using GalsaNia.Quatatia.Modules.Highscores.DataTransfer;
using GalsaNia.Quatatia.Modules.Highscores.Messages;
using GalsaNia.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class StatisticsJobTests {
    /// <summary>
    /// Each part is a new root object; nothing gets a parent.
    /// </summary>
    static T Part<T>(string name) where T : Component {
      return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// A slot holding each part its display sets: the filled marker, the count text and both card
    /// images.
    /// </summary>
    static StatisticSlot Slot() {
      var slot = Part<StatisticSlot>("Slot");
      slot.Filled = new GameObject("Filled");
      slot.ValueCount = Part<Text>("Count");
      slot.Available = Part<CardImage>("Available");
      slot.NotAvailable = Part<CardImage>("NotAvailable");
      return slot;
    }

    /// <summary>
    /// The statistics window with its park panel, as its prefab holds them.
    /// </summary>
    static StatisticsWindow Window() {
      var panel = Part<AchievementStatistics>("Park");
      // Only public fields of the two types are filled; other fields stay as AddComponent left
      // them.
      foreach (var field in typeof(AchievementStatistics).GetFields()) {
        if (field.FieldType == typeof(StatisticSlot)) field.SetValue(panel, Slot());
        if (field.FieldType == typeof(Text)) field.SetValue(panel, Part<Text>(field.Name));
      }
      // One slot per quality, so the array is as long as the enum has values.
      panel.trophies = Enum.GetValues(typeof(AchievementQuality)).Cast<object>().Select(each => Slot()).ToArray();
      var window = Part<StatisticsWindow>("Statistics");
      window.Achievements = panel;
      window.Animals = Part<AnimalsStatistics>("Animals");
      window.Buildings = Part<BuildingsStatistics>("Buildings");
      window.Productions = Part<ProductStatistics>("Productions");
      return window;
    }

    [Fact]
    public void TheStatisticsPanelShowsTheParksNumbers() {
      // Friend stars become 4 and hired apprentices 2 in the start data; the animal count of 2
      // comes from the park itself.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"friend_stars\": 0", "\"friend_stars\": 4").Replace("\"employees_apprentice_hired\": 0", "\"employees_apprentice_hired\": 2")))) {
        var window = Window();
        var toggle = Part<Toggle>("Park");
        toggle.isOn = true;

        // The toggle is on, so the window takes the park tab as chosen.
        window.ShowParkAchievementStatistics(toggle);

        var panel = window.Achievements;
        Assert.True(panel.gameObject.activeSelf);
        // In order: animals, stars collected, workers.
        Assert.Equal(new[] { "2", "4", "2" }, new[] { panel.Animals, panel.StarsCollected, panel.Workers }.Select(each => each.ValueCount.text));
      }
    }

    static HighScoreResult<VOHighscoreEntry> AchievementHighscore(GameRun game, bool topOnly) {
      var highscores = game.Service<IHighscoreManager>();
      var retrieved = false;
      // |= keeps the flag once an achievement list arrived and ignores other highscore types; the
      // subscription comes before the request so a quick answer is not missed.
      game.Bus.Subscribe<HighscoreRetrievedMessage>(m => retrieved |= m.HighscoreType == HighscoreType.Achievement);
      highscores.RetrieveAchievementHighscore(topOnly);
      Assert.True(game.RunUntil(() => retrieved));
      return highscores.GetHighScoreResult<VOHighscoreEntry>(HighscoreType.Achievement);
    }

    [Fact]
    public void TheAchievementHighscoreIsAskedForTheTopListAloneOrWithTheFriends() {
      // One achievement is marked finished in the start data, so the player's score is 1.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"Finished\": null", "\"Finished\": \"2026-03-01T00:00:00\"")))) {
        var top = AchievementHighscore(game, true);
        Assert.Equal("Anna", top.entries.OrderBy(each => each.Rank).First().UserName);
        // Asked for the top list alone, no friend entries come back.
        Assert.Null(top.friendEntries);

        var friends = AchievementHighscore(game, false);
        // Sorted by name, since the order of the friend rows is not fixed here.
        Assert.Equal(new[] { "Anna", "Ben", "Farmer" }, friends.friendEntries.Select(each => each.UserName).OrderBy(each => each));
        // The player's row counts the achievements finished.
        Assert.Equal(1, friends.friendEntries.Single(each => each.UserName == "Farmer").Score);
      }
    }

    [Fact]
    public void AnAchievementsProgressCountsFromItsStartCount() {
      // Started at 4 with 1 done of 3: a third, as its text "1/3" shows.
      var task = new Task(3, 4, 1);
      Assert.Equal("1/3", task.ProgressText);
      // Compared to three decimal places: one third is about 0.333.
      Assert.Equal(1f / 3, task.ProgressPercent, 3);
    }
  }
}
