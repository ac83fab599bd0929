/*
 * Entity module linking an NPC entity to its server data, context menu, pins and batch actions.
 * Using the NPC, from the star pin or a menu button, does four things: it starts a local cooldown,
 * queues a lazy "useNpc" action, plays a special animation and plays a sound. ActionDone later
 * applies the server's cooldown and turns the granted rewards into messages and effects. Creation,
 * removal and moves go through the immediate batch as "addNpc", "removeNpc" and "updateNpc".
 * ActionDone then swaps in the returned data or removes the entity. UpdateSimulation shows the
 * star pin once the cooldown has run out.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Modules.Rewards.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.NPCs
{
    public class NPCDataProvider : IGameEntityModule, IContextMenuButtonProvider, IContextMenuNameProvider, IContextMenuProvider,
        IEntityClickedModule, ISimulationListener, IPinActionHandler, IGameEntityDataProvider, IExecutionBatchTarget
    {
        ExecutionBatchManager _executionBatchManager;
        ISoundManager _soundManager;

        INPCTemplate _template;
        INPC _data;


        /// <summary>
        /// The owner argument is not stored here. Owner must be assigned through its property
        /// before any method that reads its cell or modules runs.
        /// </summary>
        public NPCDataProvider(GameEntity owner, INPCTemplate template, INPC data,
            ExecutionBatchManager executionBatchManager, ISoundManager soundManager)
        {
            _data = data;
            _template = template;
            _executionBatchManager = executionBatchManager;
            _soundManager = soundManager;
        }

        public GameEntity Owner { get; set; }

        public INPC Data
        {
            get { return _data; }
        }

        /// <summary>
        /// A missing cooldown counts as usable. Otherwise the NPC is usable once the remaining
        /// seconds reach zero or below.
        /// </summary>
        public bool canUse
        {
            get
            {
                if (_data.cooldown_expires_delta == null)
                {
                    return true;
                }
                return _data.cooldown_expires_delta.GetRemainingSeconds() <= 0;
            }
        }

        /// <summary>
        /// Does nothing while the NPC is on cooldown, so repeated clicks queue no extra actions.
        /// </summary>
        public void UseNpc()
        {
            if (canUse)
            {
                // Sets a local cooldown of COOLDOWN_EXPIRED_IN_SECONDS so canUse turns false at
                // once and the star pin hides on the next update. ActionDone or ActionFailed later
                // overwrite it with the cooldown the server returns.
                if (_data.cooldown_expires_delta == null)
                    _data.cooldown_expires_delta = new DeltaTime(COOLDOWN_EXPIRED_IN_SECONDS);
                else
                    _data.cooldown_expires_delta.Set(COOLDOWN_EXPIRED_IN_SECONDS);


                // Uses the lazy batch, unlike creation, removal and moves, which use the immediate
                // batch. The entity's current cell is sent with the action.
                _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y,
                    new Dictionary<string, object>
                    {
                        {"action", "useNpc"},
                        {"id", _data.id},
                    });

                Owner.GetModule<AgentModule>()
                    .ImmediatelyExecuteJob(new SpecialAnimationJob("special", Owner.Spatial.Cell, () => { }));

                // The sound is chosen by the template's skin name.
                _soundManager.PlaySound(_data.Template.skin);
            }
        }

        /// <summary>
        /// Only the "star" pin triggers a use. Any other pin name is ignored.
        /// </summary>
        public void CommitPinAction(string pinName)
        {
            if (pinName == "star")
            {
                UseNpc();
            }
        }

        #region IGameEntityDataProvider

        public GameEntity GetEntity()
        {
            return Owner;
        }

        /// <summary>
        /// Dispatches on result.action. Actions other than "useNpc", "addNpc" and "removeNpc" are
        /// ignored.
        /// </summary>
        public virtual void ActionDone(ExecutionBatchResult result)
        {

            if(result.action == "useNpc")
            {
                // Replaces the local cooldown with the server's value before the rewards are
                // shown.
                _data.cooldown_expires_delta = result.npc.cooldown_expires_delta;
                Owner.GetModule<PinModule>().HidePin("fetch_wares");

                // The whole reward list is published once. Then each card or product reward gets
                // its own visual, and other reward types get nothing here.
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(
                    new RewardsReceivedMessage(this, result.RewardData.ParsedRewards));

                foreach (VOReward reward in result.RewardData.ParsedRewards)
                {
                    if (reward is CardReward)
                    {
                        // For part cards, "[name]" in the localized "part_name" text is replaced
                        // by the card's translation. Other card types show the translation alone.
                        string cardName = ((reward as CardReward).Value.type == CardType.Part) ? Loca.Get("part_name").Replace("[name]", (reward as CardReward).Value.Translation) : (reward as CardReward).Value.Translation;
                        // Shows "+1 " plus the card name in white, offset (0, 60) from the NPC's
                        // cell.
                        ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowScrollingMessageMessage(this, "+1 " + cardName,
                            Color.white, Owner.Spatial.Cell, new Vector2(0, 60),
                            1.8f, 3f));
                    }
                    else if (reward is ProductReward)
                    {
                        // Product rewards get a collect effect at the NPC's cell, with the amount
                        // and the product's sprite.
                        ShowCollectResourceEffectMessage effectMessage = new ShowCollectResourceEffectMessage(this,
                            Cell.GetCell(Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y),
                            (reward as ProductReward).Amount,
                            ProductUtils.GetProductImageSprite((reward as ProductReward).ProductId));

                        ServiceLocator.Instance.GetService<IMessageBus>().Publish(effectMessage);
                    }
                }


                // The XP effect appears only when XP data is present and its amount is not zero.
                if (result.RewardData.granted_xp != null && result.RewardData.granted_xp.XpGranted != 0)
                {
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
                    {GameCell = Cell.GetCell(Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y),
                        Amount = result.RewardData.granted_xp.XpGranted});
                }

                // The money effect appears only for a positive balance gain.
                if (result.RewardData.BalanceGain > 0)
                {
                    ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect)
                    {GameCell = Cell.GetCell(Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y),
                        Amount = result.RewardData.BalanceGain});
                }

            } else if(result.action == "addNpc")
            {
                // Takes the server's copy of the data, then reattaches the template held since
                // construction, which GetName, CardId and UseNpc read.
                _data = result.npc;
                _data.Template = _template;
            } else if(result.action == "removeNpc")
            {
                // The server confirmed removal, so the entity leaves its manager.
                Owner.EntityManager.RemoveEntity(Owner);
            }
        }

        /// <summary>
        /// Restores the server's cooldown from the failed result, undoing the local one set in
        /// UseNpc.
        /// </summary>
        public virtual void ActionFailed(ExecutionBatchResult result)
        {
            _data.cooldown_expires_delta = result.npc.cooldown_expires_delta;
        }

        public void AdvanceSimulation(ParkState state)
        {

        }

        public void UpdateSimulation()
        {
            UpdatePins();
        }

        /// <summary>
        /// Changes no pin while data or cooldown is null, so an NPC without a cooldown value is
        /// usable but shows no star. Once the cooldown runs out the star pin appears, and before
        /// that it is hidden.
        /// </summary>
        void UpdatePins()
        {
            if (_data != null && _data.cooldown_expires_delta != null)
            {
                if (_data.cooldown_expires_delta.GetRemainingSeconds() <= 0)
                    Owner.GetModule<PinModule>().ShowPin(new PinConfig("star", "Pins/star_rays")
                    {
                        PrefabId = "Special"
                    }, 1);
                else
                    Owner.GetModule<PinModule>().HidePin("star");
            }
        }
        #endregion

        #region Button events

        void OnUseNPC(ContextMenuButton button)
        {
            UseNpc();
        }

        void OnRemoveNpcClicked(ContextMenuButton b)
        {
            CommitEntityRemoval();
        }

        #endregion


        #region IClickedModule

        /// <summary>
        /// Returns true only when the clicked park is not the player's own.
        /// </summary>
        public bool EntityClicked(bool ownPark)
        {
            return !ownPark;
        }

        #region IContextMenuNameProvider implementation

        public string GetName()
        {
            // Reads the name from the card manager's card for the template's card id.
            return ServiceLocator.Instance.GetService<ICardManager>().GetCard(_data.Template.card_id).Translation;
        }

        public int CardId
        {
            get
            {
                return Data.Template.card_id;
            }
        }

        #endregion


        #region IBatchTarget implementation

        /// <summary>
        /// Null when no batch manager was given. The Commit methods below would then fail on the
        /// null batch.
        /// </summary>
        public ExecutionBatch StandardExecutionBatch
        {
            get
            {
                return _executionBatchManager != null ? _executionBatchManager.ImmediateBatch : null;
            }
        }

        /// <summary>
        /// Queues "addNpc" with the card id and the placement mode. On success, ActionDone stores
        /// the returned npc data.
        /// </summary>
        public void CommitEntityCreation(IPlacementInputMode placement = null)
        {
            StandardExecutionBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y,
                new Dictionary<string, object>
                {
                    {"action", "addNpc"},
                    {"card_id", CardId},
                }, placement);
        }

        /// <summary>
        /// Queues "removeNpc" for this NPC's id. ActionDone removes the entity once the server
        /// confirms.
        /// </summary>
        public void CommitEntityRemoval()
        {
            StandardExecutionBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y,
                new Dictionary<string, object>
                {
                    {"action", "removeNpc"},
                    {"id", _data.id},
                });
        }

        /// <summary>
        /// Sends the cell the NPC was moved to.
        /// </summary>
        public void CommitUpdate(IPlacementInputMode placement = null)
        {
            // The cell goes both to the batch as the target position and into the payload as
            // cell_x and cell_y.
            StandardExecutionBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y,
                new Dictionary<string, object>
                {
                    {"action", "updateNpc"},
                    {"id", _data.id},
                    {"cell_x", Owner.Spatial.Cell.X},
                    {"cell_y", Owner.Spatial.Cell.Y},
                }, placement);
        }

        /// <summary>
        /// Merges the JSON into the existing _data object in place through the shared converter. A
        /// null token leaves the data unchanged.
        /// </summary>
        public void UpdateData(JToken jToken)
        {
            if (jToken == null)
                return;

            RemoteServices.Converter.PopulateObject(_data, jToken.ToString());
        }

        #endregion

        #endregion

        #region IContextMenuButtonProvider Members

        /// <summary>
        /// The removal button is always enabled. The use button's enabled state comes from canUse
        /// when the menu asks for buttons.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtons()
        {
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight, "einlagern", OnRemoveNpcClicked, true, Loca.Get("tt_context_menu_animal_care"), true);
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_tend_animals_n", OnUseNPC, canUse, Loca.Get("tt_context_menu_animal_care"), true);
        }

        #endregion

        #region IContextMenuProvider implementation

        /// <summary>
        /// Every NPC opens the base context menu type.
        /// </summary>
        public System.Type GetContextMenu()
        {
            return typeof(Galsania.Quatatia.Input.Scripts.ContextMenuBase);
        }

        #endregion

        #region IContextMenuProvider implementation

        public bool AvoidContextMenuWhenHandled
        {
            get { return false; }
        }

        #endregion
        /// <summary>
        /// Cooldown in seconds applied locally by UseNpc until the server's value arrives.
        /// </summary>
        const int COOLDOWN_EXPIRED_IN_SECONDS = 999999;
    }
}
