/*
 * Tracks a baby animal until its adult date passes, then asks the server to grow it up and swaps
 * in an adult entity. UpdateSimulation polls the remaining time and, once it reaches zero, queues
 * a "babyGrown" action on the immediate execution batch, which calls back ActionDone or
 * ActionFailed. On success a popup is published and ReplaceEntity builds an animal from the parent
 * template, keeps its position and enclosure, and swaps it into the entity manager. On failure the
 * pending flag is cleared so a later update retries.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using Galsania.Quatatia.WebServices.Batches;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Paths;
using GalsaNia.Quatatia.Services;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class BabyModule : IGameEntityModule, ISimulationListener, IExecutionBatchTarget
    {
        /// <summary>
        /// Raised in the constructor and lowered in the finalizer, so it counts instances not yet
        /// garbage-collected rather than modules in use.
        /// </summary>
        public static int InstanceCount = 0;

        private IBabyData _data;

        private ExecutionBatchManager _batchManager;

        private IMessageBus _messageBus;

        /// <summary>
        /// Set when the grow-up action is queued; only ActionFailed clears it.
        /// </summary>
        private bool _growUpPending;

        public BabyModule(IBabyData data, GameEntity entity, IMessageBus messageBus, ExecutionBatchManager batchManager)
        {
            _data = data;

            _batchManager = batchManager;
            _messageBus = messageBus;
            Owner = entity;

            InstanceCount++;
        }

        public GameEntity GetEntity()
        {
            return Owner;
        }

        public GameEntity Owner { get; set; }

        public IBabyData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        ~BabyModule()
        {
            InstanceCount--;
        }

        #region SimulationListener

        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// Runs on each simulation update; a missing adult date means the animal never grows up.
        /// While the server reply is pending, the action is not queued again.
        /// </summary>
        public void UpdateSimulation()
        {
            if(!_growUpPending && _data.adult_date_delta != null && _data.adult_date_delta.GetRemainingSeconds() <= 0)
            {
                _growUpPending = true;
                GrowUp();
            }
        }

        public bool IsGrownUp()
        {
            // Uses the same time test as UpdateSimulation but ignores the pending flag, so it
            // reports true once the date passes, before the server confirms.
            return _data.adult_date_delta != null && _data.adult_date_delta.GetRemainingSeconds() <= 0;
        }

        #endregion

        private void GrowUp()
        {
            var actionArgs = new System.Collections.Generic.Dictionary<string, object>
            {
                {"action", "babyGrown"},
                {"id", _data.id}
            };

            // The module itself is the batch target, so the server result comes back to ActionDone
            // or ActionFailed on this instance.
            _batchManager.ImmediateBatch.AddBatchActionForEntity(this, _data.cell_x,_data.cell_y,  actionArgs, null);
        }

        public void ActionDone(ExecutionBatchResult result)
        {
            var data = Owner.GetModule<IGameEntityDataProvider>();
            // The card is found from the baby entity's card id, read before the entity is
            // replaced.
            var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(data.CardId);
            
            _messageBus.Publish(new ShowPopupMessage(this, typeof(StandardNotification), new NotificationButton[]
                {
                    new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok"),
                }, new StandardNotificationData()
                {
                    Content = Loca.Get("notification_baby_grown_text", new[]{ "animal", card.Translation }),
                    Title = Loca.Get("notification_baby_grown_title"),
                    Card = card,
                }));

            ReplaceEntity(Owner, result.data);

        }

        private void ReplaceEntity(GameEntity entity, JToken data)
        {
            var dataProvider = entity.GetModule<IGameEntityDataProvider>();

            AnimalFactory factory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<AnimalFactory>() as AnimalFactory;

            // Only animal providers lead to a replacement; for any other provider the entity
            // stays, though the popup has already been shown.
            if(dataProvider is AnimalDataProvider)
            {
                // The adult comes from the ParentID template; reading .Value throws if ParentID
                // has no value.
                GameEntity newEntity = factory.CreateNewEntityByTemplateId((dataProvider as AnimalDataProvider).ParentID.Value);
                newEntity.GetModule<IGameEntityDataProvider>().UpdateData(data);
                newEntity.Spatial.MoveTo(entity.Spatial.X, entity.Spatial.Y);
                newEntity.GetModule<AnimalDataProvider>().EnclosureEntity = (dataProvider as AnimalDataProvider).EnclosureEntity;

                var manager = entity.EntityManager;
                // Removing before adding means the manager never holds both the baby and the adult
                // at once.
                manager.RemoveEntity(entity);
                manager.AddEntity(newEntity);
            }
        }

        public void ActionFailed(ExecutionBatchResult result)
        {
            // Clearing the flag lets the next UpdateSimulation queue the action again, once the
            // provider holds the server's data.
            _growUpPending = false;
            var dataProvider = Owner.GetModule<IGameEntityDataProvider>();
            dataProvider.UpdateData(result.data);
        }

    }
}
