/*
 * Helpers for task strings and mini-task presentation. They read the target from a colon-separated
 * task string, build localized task text, and load mini-task icons from Resources after mapping
 * sprite names onto shared icons.
 */
using System;
using System.Linq;

using UnityEngine;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Tasks
{
    public static class TaskUtils
    {
        public static float GetTarget(string task)
        {
            // The target is the last colon-separated segment, e.g. feed:20 gives 20; a non-numeric
            // segment makes float.Parse throw.
            string[] param = task.Split(':');
            int paramcount = param.Count();
            if (paramcount > 0)
            {
                return float.Parse(param[paramcount - 1]);
            }
            return 0;
        }

        public static string GetTaskText(string taskName, ITask task)
        {
            // The text key is task_ plus the task name, with the target passed as the amount
            // value.
            return Loca.Get("task_" + taskName, "amount", task.Target + string.Empty);
        }

        public static Sprite GetMiniTaskIcon(IMiniTask task, bool big = false)
        {
            string name = big ? task.GetBigSpriteName() : task.GetSmallSpriteName(); 
            // Resources.Load returns null when no sprite exists at the path.
            return Resources.Load<Sprite>("Sprites/Icons/" + ConflateIconName(name));
        }

        public static string ConflateIconName(string name)
        {
            // Related names share one icon, e.g. goat becomes
            // MiniTasks/icon_minitask_animal_middle. Stars, worker and booster map outside the
            // prefix, and any other name is appended to the prefix unchanged.
            string prefix = "MiniTasks/icon_minitask_";
            if (name == "care" || name == "clean")
                return prefix + "care";
            if (name == "cow" || name == "pg")
                return prefix + "animal_large";
            if (name == "chicken" || name == "rabbit")
                return prefix + "animal_small";
            if (name == "goose" || name == "goat")
                return prefix + "animal_middle";
            if (name == "grape" || name == "plumtree")
                return prefix + "plant_tree";
            if (name == "feed" || name == "food")
                return prefix + "food";
            if (name == "rye" || name == "wheat")
                return prefix + "plant_corn";
            if (name == "cabbage" || name == "potato")
                return prefix + "plant_cabbage";
            if (name == "flax")
                return prefix + "plant_fiber";
            if (name == "oak")
                return prefix + "plant_wood";
            if (name == "stars")
                return "icon_star";
            if (name == "worker")
                return "icon_administration";
            if (name == "booster")
                return "booster";

            return prefix + string.Empty + name;
        }
    }
}
