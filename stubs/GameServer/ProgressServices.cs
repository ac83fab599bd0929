// A stand-in for the game's server, not the real server: mini tasks ("Tasks"), story tasks
// ("tasks"), achievements ("Achievements"), rewards ("ActionReward"), seasonal events
// ("seasonalEvents"), highscores ("Highscore") and the game's tables ("util"). A task or
// achievement is done when its condition "statistic:target" is met by the player's statistics.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ProgressServices
    {
        public static void Register(Dispatcher d)
        {
            var s = d.State;

            // Mini tasks
            d.On("Tasks", "getTasks", a => s.List("tasks"));
            d.On("Tasks", "getUserTasksAndProgress", a => new JArray(s.List("userTasks").Select(each => new JObject
            {
                ["user_task"] = UserTask(s, (JObject)each),
                ["task_done"] = false,
                ["Progress"] = UserTask(s, (JObject)each)["progress"]
            })));
            d.On("Tasks", "evaluateUserTask", a =>
            {
                var userTask = s.Find(s.List("userTasks"), (int)a[0], "Id", "user task");
                var task = s.Find(s.List("tasks"), (int)userTask["task_id"], "Id", "task");
                float progress = s.Progress((string)task["Condition"]);
                var answer = new JObject { ["user_task_id"] = userTask["Id"], ["task_done"] = progress >= 1, ["Progress"] = (int)(progress * 100) };
                if (progress >= 1)
                {
                    userTask.Remove();
                    s.List("doneTasks").Add(task["Id"]);
                    answer["granted_xp"] = s.GrantXp((int)task["Xp"]);
                    answer["new_tasks"] = NewTasks(s);
                }
                return answer;
            });
            d.On("Tasks", "generateTask", a => NewTasks(s));

            // Story tasks: a sub task is done by its condition, a story task when all its sub tasks are.
            var story = (JObject)s.Data["storyTasks"];
            d.On("tasks", "getStoryTasksInfo", a => new JObject
            {
                ["story_tasks"] = story["story_tasks"],
                ["story_sub_tasks"] = story["story_sub_tasks"],
                ["user_sub_tasks"] = new JArray(story["user_sub_tasks"].Select(each => new JObject { ["user_story_sub_task"] = each }))
            });
            d.On("tasks", "evaluateUserStorySubTask", a =>
            {
                var userSub = s.Find((JArray)story["user_sub_tasks"], (int)a[0], "id", "user story sub task");
                var sub = s.Find((JArray)story["story_sub_tasks"], (int)userSub["story_sub_task_id"], "Id", "story sub task");
                var storyTask = s.Find((JArray)story["story_tasks"], (int)sub["story_task_id"], "Id", "story task");
                float progress = s.Progress((string)sub["Condition"]);
                var answer = new JObject
                {
                    ["sub_task_done"] = progress >= 1,
                    ["user_story_sub_task_id"] = userSub["id"],
                    ["story_task_id"] = storyTask["Id"],
                    ["Progress"] = progress,
                    ["story_task_done"] = false
                };
                if (progress >= 1 && userSub["completed"].Type == JTokenType.Null)
                {
                    userSub["completed"] = System.DateTime.UtcNow;
                    bool allDone = story["user_sub_tasks"].Where(each => story["story_sub_tasks"].Any(x => (int)x["Id"] == (int)each["story_sub_task_id"] && (int)x["story_task_id"] == (int)storyTask["Id"]))
                        .All(each => each["completed"].Type != JTokenType.Null);
                    answer["completed"] = userSub["completed"];
                    answer["story_task_done"] = allDone;
                    if (allDone)
                    {
                        answer["granted_xp"] = s.GrantXp((int)storyTask["Xp"]);
                        answer["rewards"] = new JObject { ["balance_gain"] = 0, ["balance_premium_gain"] = 0, ["rewards"] = new JArray() };
                    }
                }
                return answer;
            });
            d.On("tasks", "storyTaskRead", a =>
            {
                s.Find((JArray)story["story_tasks"], (int)a[0], "Id", "story task");
                foreach (var each in story["user_sub_tasks"].Where(x => story["story_sub_tasks"].Any(y => (int)y["Id"] == (int)x["story_sub_task_id"] && (int)y["story_task_id"] == (int)a[0])))
                {
                    each["read"] = 1;
                }
                return new JObject { ["story_task_id"] = a[0] };
            });

            // Achievements
            d.On("Achievements", "getAchievements", a => s.List("achievements"));
            d.On("Achievements", "getUserAchievementsAndProgress", a => new JArray(s.List("userAchievements").Select(each =>
            {
                var achievement = s.Find(s.List("achievements"), (int)each["achievement_id"], "Id", "achievement");
                return new JObject
                {
                    ["user_achievement"] = each,
                    ["was_finished"] = each["Finished"].Type != JTokenType.Null,
                    ["achievement_done"] = each["Finished"].Type != JTokenType.Null,
                    ["Error"] = false,
                    ["Progress"] = Done(s, (string)achievement["condition"])
                };
            })));
            d.On("Achievements", "evaluateUserAchievement", a =>
            {
                var userAchievement = s.Find(s.List("userAchievements"), (int)a[0], "Id", "user achievement");
                var achievement = s.Find(s.List("achievements"), (int)userAchievement["achievement_id"], "Id", "achievement");
                float progress = s.Progress((string)achievement["condition"]);
                var answer = new JObject { ["user_achievement_id"] = userAchievement["Id"], ["achievement_done"] = progress >= 1, ["Error"] = false, ["progress"] = (int)Done(s, (string)achievement["condition"]) };
                if (progress >= 1 && userAchievement["Finished"].Type == JTokenType.Null)
                {
                    userAchievement["Finished"] = System.DateTime.UtcNow;
                    int money = (int)(achievement["reward_money"] ?? 0);
                    s.Grant(money, 0);
                    var xp = s.GrantXp((int)(achievement["reward_xp"] ?? 0));
                    answer["granted_xp"] = xp;
                    answer["achievement_rewards"] = new JObject { ["Rewards"] = new JArray(), ["balance_gain"] = money, ["balance_premium_gain"] = 0, ["granted_xp"] = xp };
                }
                return answer;
            });

            // Rewards: a condition reward is picked up once; an action's rewards come from the data file.
            d.On("ActionReward", "getConditionRewards", a => s.List("conditionRewards"));
            d.On("ActionReward", "pickupConditionReward", a =>
            {
                var reward = s.Find(s.List("conditionRewards"), (int)a[0], "Id", "condition reward");
                if ((int)reward["Retrieved"] != 0) throw new ServerError(Dispatcher.Refused, "reward " + a[0] + " already picked up");
                if (s.Progress((string)reward["Condition"]) < 1) throw new ServerError(Dispatcher.Refused, "reward " + a[0] + " not earned");
                // Paid as the reward says ("money:500", "premium:5").
                var parts = ((string)reward["Reward"]).Split(':');
                if (parts[0] != "money" && parts[0] != "premium") throw new ServerError(Dispatcher.BadArguments, "the stand-in pays money and premium rewards only");
                reward["Retrieved"] = 1;
                s.Grant(parts[0] == "money" ? int.Parse(parts[1]) : 0, parts[0] == "premium" ? int.Parse(parts[1]) : 0);
                return new JObject { ["Success"] = "True" };
            });
            // A read: the rewards an action brings, as the name popup shows them.
            d.On("ActionReward", "getRewardsForAction", a =>
                s.Data["actionRewards"][(string)a[0]] ?? new JObject { ["balance_gain"] = 0, ["balance_premium_gain"] = 0, ["rewards"] = new JArray() });

            // Seasonal events: cards of an event are bought with the event's currency.
            d.On("seasonalEvents", "getSeasonalEvents", a => s.List("seasonalEvents"));
            d.On("seasonalEvents", "getSeasonalEventProgress", a => s.List("seasonalEvents").FirstOrDefault() ?? new JObject());
            d.On("seasonalEvents", "buySeasonalEvent", a =>
            {
                var seasonEvent = s.List("seasonalEvents").OfType<JObject>().FirstOrDefault(each => each["buyable"].Any(x => (int)x["card_id"] == (int)a[0]));
                if (seasonEvent == null) throw new ServerError(Dispatcher.UnknownId, "no event sells card " + a[0]);
                var buyable = seasonEvent["buyable"].First(x => (int)x["card_id"] == (int)a[0]);
                if ((int)buyable["buyed"] + (int)a[1] > (int)buyable["max"] || (int)buyable["buyed_total"] + (int)a[1] > (int)buyable["max_total"])
                {
                    throw new ServerError(Dispatcher.Refused, "card " + a[0] + " bought up");
                }
                // Priced as the client checks and shows it (SeasonEventManager, SeasonBuyEventPopup): the card's price.
                var card = s.Card((int)a[0]);
                s.Pay((int)a[1] * (int)card["price"], card["currency"]);
                buyable["buyed"] = (int)buyable["buyed"] + (int)a[1];
                buyable["buyed_total"] = (int)buyable["buyed_total"] + (int)a[1];
                seasonEvent["progress"] = (int)seasonEvent["progress"] + (int)a[1];
                return new JObject { ["balance"] = s.Balance(), ["data"] = new JObject { ["card"] = s.AddCard((int)a[0], (int)a[1]), ["event"] = seasonEvent } };
            });
            // The reward chosen by its target ("card:<id>") is paid from the event's progress.
            d.On("seasonalEvents", "redeemReward", a =>
            {
                var seasonEvent = s.Find(s.List("seasonalEvents"), (int)a[0], "id", "event");
                var reward = seasonEvent["Rewards"].FirstOrDefault(each => (int)each["Target"] == (int)a[1]);
                if (reward == null) throw new ServerError(Dispatcher.UnknownId, "event " + a[0] + " has no reward at " + a[1]);
                if ((int)seasonEvent["progress"] < (int)a[1]) throw new ServerError(Dispatcher.TooLittle, "event " + a[0] + " progress below " + a[1]);
                var parts = ((string)reward["Reward"]).Split(':');
                if (parts[0] != "card") throw new ServerError(Dispatcher.BadArguments, "the stand-in pays card rewards only");
                int card = int.Parse(parts[1]);
                seasonEvent["progress"] = (int)seasonEvent["progress"] - (int)a[1];
                s.AddCard(card, 1);
                var rewards = new JArray { new JObject { ["type"] = "card", ["value"] = card, ["amount"] = 1 } };
                return new JObject { ["success"] = 1, ["reward"] = new JObject { ["balance_gain"] = 0, ["balance_premium_gain"] = 0, ["rewards"] = rewards } };
            });
            d.On("seasonalEvents", "getShopDayEvent", a => s.Data["shopDayEvent"]);
            d.On("seasonalEvents", "getCalendarEvents", a => s.List("calendarEvents"));
            d.On("seasonalEvents", "openCalendarEntry", a =>
            {
                var calendar = s.List("calendarEvents").OfType<JObject>().FirstOrDefault(each => each["Entries"].Any(x => (int)x["Id"] == (int)a[0]));
                if (calendar == null) throw new ServerError(Dispatcher.UnknownId, "no calendar entry " + a[0]);
                var entry = calendar["Entries"].First(x => (int)x["Id"] == (int)a[0]);
                if ((bool)a[1]) s.Pay((int)entry["price"], entry["currency"]);
                entry["Opened"] = true;
                return new JObject { ["Result"] = "Success", ["Balance"] = s.Balance(), ["Data"] = new JObject { ["calendar"] = calendar } };
            });

            // Highscores: the player among the friends, ranked by the score the entry names.
            // Top only (the last argument, where the client sends it) answers the top list alone.
            d.On("Highscore", "getHighscore", a => Highscore(s, "level", (bool)a[0]));
            d.On("Highscore", "getBreedingHighscore", a => Highscore(s, "breeding", (bool)a[1]));
            d.On("Highscore", "getProductCategoryHighscore", a => Highscore(s, "products", (bool)a[1]));
            d.On("Highscore", "getAchievementHighscore", a => Highscore(s, "achievements", (bool)a[0]));

            // Tables
            d.On("util", "getGameConstantsTable", a => s.Data["constants"]);
            d.On("util", "getLocalizationPart", a =>
            {
                var table = (JObject)s.Data["localization"][(string)a[2]] ?? (JObject)s.Data["localization"]["en"];
                return new JObject { ["Loca"] = new JObject(table.Properties().Skip((int)a[1]).Take((int)a[0])) };
            });
            d.On("util", "getLocalization", a => new JObject { ["hash"] = "stand-in", ["value"] = s.Data["localization"]["en"].ToString() });
        }

        /// <summary>
        /// How much of a condition "statistic:target" is done, as a count: the client's achievement
        /// task counts placements, not a fraction.
        /// </summary>
        private static float Done(State s, string condition)
        {
            return (float)System.Math.Round(s.Progress(condition) * float.Parse(condition.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        private static JObject UserTask(State s, JObject userTask)
        {
            var task = s.Find(s.List("tasks"), (int)userTask["task_id"], "Id", "task");
            var answer = (JObject)userTask.DeepClone();
            answer["progress"] = s.Progress((string)task["Condition"]);
            return answer;
        }

        /// <summary>
        /// The next tasks the player doesn't have, up to three at a time.
        /// </summary>
        private static JArray NewTasks(State s)
        {
            var added = new JArray();
            foreach (var task in s.List("tasks").Where(each => !s.List("userTasks").Any(x => (int)x["task_id"] == (int)each["Id"]) && !s.List("doneTasks").Any(x => (int)x == (int)each["Id"])))
            {
                if (s.List("userTasks").Count >= 3) break;
                var userTask = new JObject { ["Id"] = s.NextId(), ["task_id"] = task["Id"], ["count"] = 0, ["progress"] = 0 };
                s.List("userTasks").Add(userTask);
                added.Add(userTask);
            }
            return added;
        }

        private static JObject Highscore(State s, string score, bool topOnly)
        {
            var entries = s.List("friends").Select(each => new { id = (int)each["id"], name = (string)each["username"], value = (int)(each["scores"]?[score] ?? 0), level = (int)(each["level"] ?? 1) })
                .Concat(new[] { new { id = s.UserId, name = (string)s.User["Username"], value = score == "level" ? (int)(long)s.User["xp"] : score == "achievements" ? s.List("userAchievements").Count(each => each["Finished"].Type != JTokenType.Null) : (int)(s.Data["statistics"][score] ?? 0), level = (int)s.User["level"] } })
                .OrderByDescending(each => each.value)
                .Select((each, i) => new JObject { ["user_id"] = each.id, ["rank"] = i + 1, ["previous_rank"] = i + 1, ["username"] = each.name, ["highscore_value"] = each.value, ["Level"] = each.level, ["Level10"] = 0 });
            var list = new JArray(entries);
            return new JObject { ["entries"] = list, ["friendEntries"] = topOnly ? null : list.DeepClone() };
        }
    }
}
