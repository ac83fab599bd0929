/*
 * Tests of the story task and the mini tasks, driven by the park actions that fulfil them. Those
 * actions are harvesting plant 61 and collecting money from building 11, the bakery. The two
 * helpers look up the entity by its data id among the player's own park entities and click its pin
 * as the player would; RewardJobTests reuses CollectTheBakery. Each test waits for the done
 * message on the bus and then checks the active task ids and the xp. The seed data is changed
 * first by string replacement or by a JSON edit.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.StoryTasks;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tasks.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class TaskJobTests {
    /// <summary>
    /// The player taps the harvest pin of the ripe wheat field (61).
    /// </summary>
    internal static void HarvestTheRipeField(GameRun game) {
      // Single throws unless exactly one plant in the player's own park has id 61.
      var field = game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.PLANTS)
        .Single(each => each.GetModule<PlantDataProvider>().Data.id == 61);
      field.GetModule<PinModule>().PinClicked(PlantDataProvider.PinHarvest);
    }

    [Fact]
    public void HarvestingCompletesTheFirstStoryTaskAndItsXpIsGranted() {
      using (var game = GameRun.Started(new GameRun())) {
        var story = game.Service<IStoryTaskManager>();
        var done = new List<StorySubTaskDoneMessage>();
        game.Bus.Subscribe<StorySubTaskDoneMessage>(done.Add);
        // Precondition: the story task is open before the harvest.
        Assert.False(story.IsStoryTaskDone(1));

        HarvestTheRipeField(game);

        Assert.True(game.RunUntil(() => done.Any()));
        Assert.True(story.IsStoryTaskDone(1));
        // 1050 xp, the harvest's 5 (harvest_xp 3 and collect_xp 1 for each of its 2 wheat) and the story task's 20.
        Assert.True(game.RunUntil(() => game.Service<IUserLevelProvider>().Level.Xp == 1050 + 5 + 20));
      }
    }

    internal static void CollectTheBakery(GameRun game) {
      var bakery = game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
        .Single(each => each.GetModule<BuildingDataProvider>().Data.id == 11);
      bakery.GetModule<PinModule>().PinClicked(BuildingDataProvider.MONEY_PIN);
    }

    [Fact]
    public void CollectingTheBakerysIncomeCompletesTheMoneyTaskForItsXpAndBringsTheNextTask() {
      // The task counts collections: one here.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"collectmoney:100\"", "\"collectmoney:1\"")))) {
        var tasks = game.Service<IMiniTaskManager>();
        var done = new List<MiniTaskDoneMessage>();
        game.Bus.Subscribe<MiniTaskDoneMessage>(done.Add);
        // Before the collection, templates 1 and 2 are the active tasks.
        Assert.Equal(new[] { 1, 2 }, tasks.GetUserTasks().Select(each => each.TaskTemplate.Id).OrderBy(id => id));

        CollectTheBakery(game);

        Assert.True(game.RunUntil(() => done.Any()));
        Assert.Equal(1, done.Single().Task.TaskTemplate.Id);
        // Finishing task 1 removes it and brings in tasks 3 and 4, while task 2 stays.
        Assert.Equal(new[] { 2, 3, 4 }, tasks.GetUserTasks().Select(each => each.TaskTemplate.Id).OrderBy(id => id));
        // The money task grants 10 xp: 1050 + 10 = 1060.
        Assert.Equal(1050 + 10, game.Service<IUserLevelProvider>().Level.Xp);
      }
    }

    [Fact]
    public void ATaskToBuildADecorationOfARarityLeavesTheOtherTasksStanding() {
      // The money condition becomes a condition to build one rare decoration, and task 2 must
      // still be among the player's tasks.
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"collectmoney:100\"", "\"build:decoration:rare:1\"")))) {
        Assert.Contains(2, game.Service<IMiniTaskManager>().GetUserTasks().Select(each => each.TaskTemplate.Id));
      }
    }

    [Fact]
    public void ATaskTheServerDoesntFindDoneStaysWithoutXp() {
      // One collection fulfils the task in the game, but ten minutes of income fall short of the
      // server's condition of 100 money collected.
      using (var game = GameRun.Started(new GameRun(data => {
        // The edit is done on parsed JSON because the bakery's last collection time has to be set
        // inside the park's building list.
        var json = JObject.Parse(data.Replace("\"collectmoney:100\"", "\"collectmoney:1\""));
        // Setting the last collection to 600 seconds before now leaves ten minutes of income to
        // collect.
        json["park"]["building"].Single(each => (int)each["id"] == 11)["last_collect"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 600;
        return json.ToString();
      }))) {
        var tasks = game.Service<IMiniTaskManager>();
        var done = false;
        game.Bus.Subscribe<MiniTaskDoneMessage>(m => done = true);

        CollectTheBakery(game);

        // RunUntil is given a limit of 4 and must return false, because no done message may come;
        // task 1 stays and the xp stays at 1050.
        Assert.False(game.RunUntil(() => done, 4));
        Assert.Contains(1, tasks.GetUserTasks().Select(each => each.TaskTemplate.Id));
        Assert.Equal(1050, game.Service<IUserLevelProvider>().Level.Xp);
      }
    }
  }
}
