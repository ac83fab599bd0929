/*
 * Runs a placed decoration's watering cycle and its context menu on top of the shared park-object
 * data provider. Each simulation tick applies the park's plant decay to the water level, and once
 * it is at or below zero a watering pin is shown on the owner's pin module. Gardening work from
 * DoJob uses up a 100-point work counter; when it runs out, or a pin is committed directly,
 * CommitPinAction hides the pin, grants XP and, in the player's own park, queues a lazy batch
 * action and sets the water back to 100. When the server reports that batch as successful,
 * ActionDone adds the number of handled instances to a watering statistic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Quatatia.WebServices.DataTransfer;
using Galsania.Quatatia.Info;
using GalsaNia.Quatatia.Services;
using ContextMenuBase = Galsania.Quatatia.Input.Scripts.ContextMenuBase;

namespace GalsaNia.Quatatia.Park
{
    public class DecorationDataProvider : ParkObjectDataProvider<VODecorationTemplate, VODecoration>, IFriendJobProvider, IContextMenuButtonProvider, IContextMenuProvider, IJobProvider, IEntityClickedModule, ISimulationListener, IPinActionHandler, IInfoProvider
    {
        /// <summary>
        /// Pin name used to show, hide and commit the watering pin, and also as the name of the
        /// friend task.
        /// </summary>
        private const string WaterPinName = "water_plants";
        /// <summary>
        /// Statistic key that the constructor registers as a task stat and that ActionDone
        /// increments.
        /// </summary>
        private const string STAT_WATER = "plants_watered";

        private IStatistics _statistics;
        /// <summary>
        /// Gardening work left before the pin commits: DoJob subtracts each power value and
        /// CommitPinAction resets it to 100. With power 30 it takes four calls (70, 40, 10, -20)
        /// before the commit.
        /// </summary>
        private float _workToDo = 100;

        private IInstanceManager _instance;
        private ITutorialManager _tutorial;

        /// <summary>
        /// Raised in the constructor and lowered in the finalizer, so it only drops once the
        /// garbage collector has finalized an instance.
        /// </summary>
        public static int InstanceCount;

		public DecorationDataProvider(GameEntity owner, VODecorationTemplate template,
            VODecoration  deco, ExecutionBatchManager executionBatchManager, ITutorialManager tutorial) : 
            base(owner, template, deco, GameEntityTypeZoo.DECORATIONS, executionBatchManager)
        {
            // Action names the base class uses when it builds removal, update and creation
            // requests.
            removalAction = "removeDecoration";
            updateAction = "updateDecoration";
            createAction = "createDecoration";
            _tutorial = tutorial;

            _statistics = ServiceLocator.Instance.GetService<IStatistics>();

            _instance = ServiceLocator.Instance.GetService<IInstanceManager>();
            // Registers the watering statistic under the task name "water" each time a decoration
            // is constructed.
            _statistics.AddTaskStat(new TaskStat("water", STAT_WATER));

            InstanceCount++;

            _defaultSound = "place_plant";
            _placementSound = "place_plant";
        }

        ~DecorationDataProvider()
        {
            InstanceCount--;
        }

        /// <summary>
        /// Yields a single watering task for plants, using the water pin effect and PlayWaterSound
        /// as its callback; other decoration types yield nothing.
        /// </summary>
        public IEnumerable<FriendTask> GetPotentialFriendJobs()
        {
            if (DecorationType == DecorationType.PLANT)
            {
                yield return new FriendTask(WaterPinName, Owner, ServiceLocator.Instance.GetService<IMessageBus>(), new EffectConfig()
                {
                    EffectType = EffectType.PinEffectWater
                }, PlayWaterSound);
                yield break;
            }
        }

        /// <summary>
        /// Returns a unit step from directionFrom toward the nearest occupied cell, clamping each
        /// axis of the difference to -1, 0 or 1. From (2,5) with the closest cell at (6,5), the
        /// difference (4,0) gives Cell(1,0); standing on an occupied cell gives (0,0).
        /// </summary>
        public Cell GetJobDirection(Cell directionFrom)
        {
            Cell closest = Owner.Spatial.OccupiedCells.GetClosest(directionFrom);
            int dirX = closest.X - directionFrom.X;
            int dirY = closest.Y - directionFrom.Y;
            if (dirX != 0)
            {
                dirX = dirX < 0 ? -1 : 1;
            }
            if (dirY != 0)
            {
                dirY = dirY < 0 ? -1 : 1;
            }
            return Cell.GetCell(dirX, dirY);
        }

        public bool HasJob(JobType jobType)
        {
            if (Owner == null)
                return false;
            // True only for Gardening on a plant whose water value is set and at or below zero; a
            // provider without an owner never has a job.
            return JobType.Gardening == jobType && data.current_water != null && (data.current_water <= 0 && DecorationType == DecorationType.PLANT);
        }

        public void DoJob(JobType jobType, float power)
        {
            // A decoration with no data logs a warning and ignores the work.
            if (data == null)
            {
                Logger.Log("[Pin] Decoration has no data on DoJob", LogLevel.WARN);
                return;
            }

            // Unlike HasJob, this does not check the decoration type; any dry decoration accepts
            // gardening power.
            if (JobType.Gardening == jobType && (data.current_water <= 0))
            {
                _workToDo -= power;

                if (_workToDo <= 0)
                {
                    CommitPinAction(WaterPinName);
                }
            }
        }

        public void AdvanceSimulation(ParkState state)
        {
            VODecoration oldData = data;
            // The water level can fall below zero, and it stays there until a commit sets it to
            // 100.
            oldData.current_water = oldData.current_water - state.ParkStateData.plant_decay;

            // The pin is shown only if the tutorial step is finished, the server knows the object,
            // the water is used up and a PinModule is attached. It is shown again on every tick
            // while these hold.
            if (TutorialAllowed() && IsServerKnown && data.current_water <= 0 && Owner.HasModule(typeof(PinModule)))
            {
                Owner.GetModule<PinModule>().ShowPin(WaterPinName, 1);
            }
        }

        /// <summary>
        /// Watering pins stay hidden until the tutorial step with this id is finished.
        /// </summary>
        private bool TutorialAllowed()
        {
            return _tutorial.IsTutorialFinished("tutorial_013");
        }

        public void CommitPinAction(string pinName)
        {
            if (pinName != WaterPinName)
                return;

            // Without a PinModule the pin, XP and work-counter steps are skipped with a warning,
            // but the refill below still runs.
            if (!Owner.HasModule<PinModule>())
            {
                Logger.Log("[Pin] Decoration has no PinModule on commitPin", LogLevel.WARN);
            }
            else
            {
                // Resets the counter so the next dry spell needs the full 100 points of work
                // again.
                _workToDo = 100;
                Owner.GetModule<PinModule>().HidePin(WaterPinName, new EffectConfig()
                {
                    EffectType = EffectType.PinEffectWater
                });

                IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();

                // The XP effect is only shown for a positive amount, placed at the pin's cell,
                // while GrantedXpLocal is called with the amount either way.
                if (Template.need_xp > 0)
                {
                    bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
                    {
                        Amount = Template.need_xp,
                        GameCell = Owner.GetModule<PinModule>().GetPinCell()
                    });
                }

                _userlevel.GrantedXpLocal(Template.need_xp);
            }

            // Only when IsOwn is set and data exists is the watering sent to the server in the
            // lazy batch and the water set back to 100 locally.
            if (_instance.IsOwn && data != null)
            {
                _executionBatchManager.LazyBatch.AddEntityToMultiBatchAction(this, "handleDecorations", data.id);
                data.current_water = 100;
                PlayWaterSound();
            }
        }

        /// <summary>
        /// Also passed as the callback of the friend watering task.
        /// </summary>
        private void PlayWaterSound()
        {
            PlaySound("handle_water");
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // Counts only successful handleDecorations results; a single reply can carry several
            // instances, and all of them are added.
            if (result.success && result.action == "handleDecorations" && result.Instances != null)
            {
                _statistics.IncrementStat(STAT_WATER, result.Instances.Count());
            }
        }

        public void UpdateSimulation()
        {
            // Same pin check as AdvanceSimulation, but without applying decay and without the
            // tutorial gate.
            if (IsServerKnown && data.current_water <= 0 && Owner.HasModule(typeof(PinModule)))
            {
                Owner.GetModule<PinModule>().ShowPin(WaterPinName, 1);
            }
        }

        public DecorationType DecorationType
        {
            // Casts the template's raw decoration_type value to the enum.
            get { return (DecorationType)template.decoration_type; }
        }

        #region IEntityClickedModule Members

        public bool EntityClicked(bool ownPark)
        {
            return !ownPark;
        }

        #endregion

        #region IContextMenuButtonProvider Members

        public bool AvoidContextMenuWhenHandled
        {
            // Becomes true once OnRemoveDecoration has set IsRemoving.
            get { return IsRemoving; }
        }

        private void OnRemoveDecoration(ContextMenuButton button)
        {
            // Marks the decoration as removing before the immediate batch sends removeDecoration
            // with its id and cell.
            IsRemoving = true;
            _executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, new Dictionary<string, object>()
            {
                { "action", "removeDecoration" },
                { "id", data.id }
            });
        }

        /// <summary>
        /// Yields three fixed buttons: store (handled by OnRemoveDecoration), move and flip. Only
        /// the store tooltip goes through Loca.Get here; the other two pass raw keys.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtons()
        {
            string toolTipType = "deco";
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight, 
                "einlagern", OnRemoveDecoration, true, Loca.Get("tt_context_menu_" + toolTipType + "_inventory_disabled"));
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight,
                "verschieben_n", ContextMenuButtonConfig.BaseButtonType.Move, true, "tt_context_menu_" + toolTipType + "_move");
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight,
                "objekt_drehen", ContextMenuButtonConfig.BaseButtonType.Flip, true, 
                "tt_context_menu_" + toolTipType + "_flip");

            yield break;
        }

        public Type GetContextMenu()
        {
            return typeof(ContextMenuBase);
        }

        #endregion


        public string GetInfo()
        {
            // Builds two lines, the popularity text filled with the template's popularity and the
            // description keyed by game object type, joined with "\n".
            List<string> lines = new List<string>
            {
                Loca.Get("tt_game_building_popularity_text", "popularity", "" + Template.popularity),
                Loca.Get(Template.game_object_type + "_description")
            };

            return string.Join("\n", lines.ToArray());
        }
    }
}
