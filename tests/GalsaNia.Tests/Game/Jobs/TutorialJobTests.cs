/*
 * Drives the tutorial module through started game runs and checks both the client and the server
 * side. In the first test the player's first harvest and bakery collection carry tutorial_001
 * through its two steps, and the server's stored progress is then read back. In the second test a
 * tutorial is loaded from inline XML and activated while its condition already holds. The third
 * builds the tip window by hand and opens it from the main menu. Each run is disposed by its using
 * block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class TutorialJobTests {
    /// <summary>
    /// Asks the tutorial service for every stored progress entry and returns the one of the given
    /// type; Single fails the test if that type is absent or appears twice.
    /// </summary>
    private static TutorialProgress ServerTutorial(GameRun game, string name) {
      List<TutorialProgress> answer = null;
      game.Service<TutorialService>().getTutorialProgress.Call(each => answer = each, null);
      // The reply comes back through the callback, so the game runs until answer is filled; the
      // assert fails the test if RunUntil reports it never was.
      Assert.True(game.RunUntil(() => answer != null));
      return answer.Single(each => each.Type == name);
    }

    [Fact]
    public void ThePlayersFirstJobsRunTheTutorialToItsEnd() {
      using (var game = GameRun.Started(new GameRun())) {
        var tutorials = game.Service<ITutorialManager>();
        var finished = new List<string>();
        // Subscribed before any job runs, so a finish message raised during the run cannot be
        // missed.
        game.Bus.Subscribe<TutorialFinishedMessage>(m => finished.Add(m.Tutorial.Name));
        Assert.False(tutorials.IsTutorialFinished("tutorial_001"));

        TaskJobTests.HarvestTheRipeField(game);

        // The harvest alone opens the tutorial and moves it on to its collect step.
        Assert.True(game.RunUntil(() => tutorials.InTutorial));
        Assert.Equal("first_collect", tutorials.GetActiveTutorial().CurrentStep.StepID);

        TaskJobTests.CollectTheBakery(game);

        Assert.True(game.RunUntil(() => finished.Contains("tutorial_001")));
        Assert.False(tutorials.InTutorial);
        Assert.True(tutorials.IsTutorialFinished("tutorial_001"));
        var server = ServerTutorial(game, "tutorial_001");
        Assert.True(server.Fulfilled);
        // The server keeps both steps, in the order they were completed.
        Assert.Equal(new[] { "first_harvest", "first_collect" }, server.Progress.Select(step => step.StepId));
      }
    }

    [Fact]
    public void AStepWhoseConditionAlreadyHoldsEndsWithItsActionUndone() {
      using (var game = GameRun.Started(new GameRun())) {
        // The step limits the taps to the bakery until the main tutorial is done, which it is.
        var factory = new TutorialFactory(game.Bus);
        factory.Load(new XmlGraphSerializer(XElement.Parse(
          "<tutorials><tutorial type=\"after_main\"><tutorialstep keepButtonsEnabled=\"true\"><stepID>bakery_only</stepID><text>1</text>"
          + "<action name=\"SetInteractableEntities\"><param name=\"id\" value=\"bakery\"/></action>"
          + "<condition><id>3</id><type>TutorialFinished</type><param name=\"tutorial\" value=\"main\"/></condition></tutorialstep></tutorial></tutorials>")));
        var tutorial = factory.CreateTutorials(null, game.Service<ITutorialManager>()).Single();
        var interactable = new List<MessageBase>();
        // Both message kinds go into one list so their order shows; a limit that was set and then
        // lifted leaves the clear message last.
        game.Bus.Subscribe<SetInteractableEntitiesMessage>(interactable.Add);
        game.Bus.Subscribe<ClearInteractableEntitiesMessage>(interactable.Add);

        tutorial.Activate();

        Assert.IsType<ClearInteractableEntitiesMessage>(interactable.Last());
      }
    }

    [Fact]
    public void TheTipWindowShowsTheFirstTip() {
      using (var game = GameRun.Started(new GameRun())) {
        // The tip window as the scene holds it, shown when the game navigates to it.
        var holder = new GameObject("TipWindow");
        // Starts inactive, so an active holder at the end proves the navigation reached it.
        holder.SetActive(false);
        var window = holder.AddComponent<TipWindow>();
        window.SwipeListConfig = new GameObject("TipList").AddComponent<SwipeListConfig>();
        window.TipTitle = new GameObject("TipTitle").AddComponent<Text>();
        window.TipText = new GameObject("TipText").AddComponent<Text>();
        window.TipScrollViewScrollbar = new GameObject("TipScrollbar").AddComponent<Scrollbar>();
        // Only a Navigate aimed at TipWindow switches the holder on.
        game.Bus.Subscribe<Navigate>(m => { if (m.WindowType == typeof(TipWindow)) holder.SetActive(true); });

        RewardJobTests.MainMenu().OnTipClicked();

        Assert.True(holder.activeSelf);
        Assert.Equal("Harvest", window.TipTitle.text);
        Assert.Equal("Ripe fields show a pin: tap it to harvest.", window.TipText.text);
      }
    }
  }
}
