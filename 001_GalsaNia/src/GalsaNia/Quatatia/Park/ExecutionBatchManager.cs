/*
 * Sends queued park actions to the server in two batches and applies each server reply to the
 * game. The "main" batch is exposed as ImmediateBatch, and the "lazy" batch is flushed by
 * TimedUpdate about every two time units. Both batches send through ExecuteBatch to ParkService.
 * Its executeBatch events, subscribed in InitializeSelf, bring each response back. The response is
 * matched to its batch by id, and then each result is paired with the batch entry at the same
 * position. Each result updates XP, balance, cards, rewards, objects, dropped products and the
 * target entity, and then the batch is reset.
 */
namespace GalsaNia.Quatatia.Park
{
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Cards;
    using GalsaNia.Quatatia.Modules.Error;
    using GalsaNia.Quatatia.Modules.Items.Products;
    using GalsaNia.Quatatia.Modules.Notifications;
    using GalsaNia.Quatatia.Modules.Notifications.Messages;
    using GalsaNia.Quatatia.Modules.Rewards;
    using GalsaNia.Quatatia.Modules.Rewards.Messages;
    using GalsaNia.Quatatia.Payment;
    using GalsaNia.Quatatia.Services;
    using GalsaNia.Quatatia.User;
    using GalsaNia.Quatatia.ValueObjects;
    using GalsaNia.Quatatia.WebServices;
    using Galsania.Quatatia.WebServices.Batches;
    using GalsaNia.Quatatia.WebServices.DataTransfer;
    using Galsania.Quatatia.WebServices.DataTransfer;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ExecutionBatchManager : InitializableService, IUpdatable
    {
        /// <summary>
        /// Sends the batch data to the server and raises the completion and error events that this
        /// manager subscribes to during initialization.
        /// </summary>
        private ParkService _parkService;
        private ICardManager _cardManager;
        private IBalanceProvider _paymentManager;
        private IInputManager _inputManager;

        /// <summary>
        /// Both batches share the ExecuteBatch delegate and differ only in their constructor
        /// arguments and in when they are flushed.
        /// </summary>
        private ExecutionBatch _executionBatch;
        private ExecutionBatch _lazyBatch;

        private IUserLevelProvider _levelProvider;
        private ProductManager _productManager;

        /// <summary>
        /// Time accumulated since the lazy batch was last flushed. Only TimedUpdate advances and
        /// resets it.
        /// </summary>
        private float _lazyBatchTimer;

        private const int BATCH_TIMER_DELAY = 2;

        public ExecutionBatchManager(
            IMessageBus messageBus,
            ParkService parkService,
            ICardManager cardManager,
            IBalanceProvider paymentManager,
            IInputManager inputManager,
            IUserLevelProvider levelProvider)
            : base(messageBus)
        {
            _parkService = parkService;
            _cardManager = cardManager;
            _paymentManager = paymentManager;
            _inputManager = inputManager;
            _levelProvider = levelProvider;

            _executionBatch = new ExecutionBatch(1, "main");
            _executionBatch.ExecutionDelegate = ExecuteBatch;

            _lazyBatch = new ExecutionBatch(30, "lazy");
            _lazyBatch.ExecutionDelegate = ExecuteBatch;
        }

        public override InitPriority Priority
        {
            get { return InitPriority.Normal; }
        }

        public ExecutionBatch ImmediateBatch
        {
            get { return _executionBatch; }
        }

        public ExecutionBatch LazyBatch
        {
            get { return _lazyBatch; }
        }

        /// <summary>
        /// Hands the batch's data to ParkService together with the batch id, so the response can be
        /// routed back to the same batch in executeBatch_OnComplete.
        /// </summary>
        public void ExecuteBatch(ExecutionBatch batch, List<Dictionary<string, object>> data)
        {
            _parkService.ExecuteBatch(data, batch.Id);
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        /// <summary>
        /// Adds dtime and flushes the lazy batch once the total reaches BATCH_TIMER_DELAY. The
        /// timer then resets to zero, dropping any overshoot. For example, with dtime 0.7 the total
        /// goes 0.7, 1.4, 2.1, the flush runs on the third call, and the extra 0.1 is lost. Returns
        /// true on every call.
        /// </summary>
        public bool TimedUpdate(float dtime)
        {
            _lazyBatchTimer += dtime;

            if (_lazyBatchTimer >= BATCH_TIMER_DELAY)
            {
                _lazyBatch.Execute();
                _lazyBatchTimer = 0;
            }
            return true;
        }

        protected override void InitializeSelf()
        {
            _parkService.executeBatch.OnComplete += executeBatch_OnComplete;
            _parkService.executeBatch.OnError += OnError;

            // Resolved here rather than in the constructor. The cast yields null if the registered
            // IProductManager is not a ProductManager, and dropped resources are then skipped.
            _productManager = ServiceLocator.Instance.GetService<IProductManager>() as ProductManager;

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            // Unsubscribes from the same two events that InitializeSelf attached, so replies that
            // arrive after teardown no longer reach this manager.
            _parkService.executeBatch.OnComplete -= executeBatch_OnComplete;
            _parkService.executeBatch.OnError -= OnError;

            _executionBatch.DeInitialize();
            _lazyBatch.DeInitialize();
        }

        /// <summary>
        /// Logs a generic message without the error details, then publishes a termination request
        /// that carries the WebError, so any batch failure ends the game session.
        /// </summary>
        private void OnError(Core.WebServices.WebError error)
        {
            ServiceLocator.Instance.GetService<ErrorLogger>().LogError(LogType.Error, "Execution batch error", string.Empty);
            this._bus.Publish(new TerminateGameMessage(this, TerminateError.UncaughtException, error));
        }

        /// <summary>
        /// A response whose batch_id matches neither batch is ignored, and neither batch is reset.
        /// </summary>
        private void executeBatch_OnComplete(ExecuteBatchResponse data)
        {
            if (data.batch_id == _executionBatch.Id)
            {
                ProcessBatchResult(data, _executionBatch);
            }
            else if (data.batch_id == _lazyBatch.Id)
            {
                ProcessBatchResult(data, _lazyBatch);
            }
        }

        /// <summary>
        /// Pairs results with entries by position. The n-th result belongs to ExecutingBatch[n], so
        /// the server must return results in the order they were sent. Each entry's cell
        /// coordinates locate the XP, balance and dropped-product effects. The Reset call after the
        /// loop clears the batch for the next round.
        /// </summary>
        private void ProcessBatchResult(ExecuteBatchResponse eventResult, ExecutionBatch executedBatch)
        {
            var curIdx = 0;

            foreach (var result in eventResult.batch)
            {
                var currentBatchEntry = executedBatch.ExecutingBatch[curIdx];
                var targetTarget = currentBatchEntry.Target;
                int resultX = currentBatchEntry.CellX;
                int resultY = currentBatchEntry.CellY;
                // Entries can have no target, for example actions not tied to an entity. In that
                // case only the non-entity effects below are applied.
                var targetEntity = targetTarget == null ? null : targetTarget.GetEntity();

                // XP can arrive either directly on the result or inside its RewardData. Each
                // source counts only when XpGranted is above zero, and when both are present both
                // are granted.
                bool xpWasGranted = (result.granted_xp != null && result.granted_xp.XpGranted > 0);
                bool xpReceivedWasGranted = (result.RewardData != null && result.RewardData.granted_xp != null && result.RewardData.granted_xp.XpGranted > 0);

                if (xpWasGranted || xpReceivedWasGranted)
                {
                    if (xpWasGranted)
                    {
                        XpGranted(resultX, resultY, result.granted_xp);
                    }

                    if (xpReceivedWasGranted)
                    {
                        XpGranted(resultX, resultY, result.RewardData.granted_xp);
                    }
                }

                if (result.objects != null)
                {
                    UpdateObjects(result.objects, result.action);
                }

                // The single ResultCard is applied only on success. The resultCards, addedCards
                // and card_amount lists below are applied whatever the success flag says.
                if (result.ResultCard != null && result.success)
                    _cardManager.UpdateUserCard(result.ResultCard);

                if (result.Rewards != null && result.Rewards.Count() > 0)
                {
                    _bus.Publish(new RewardsReceivedMessage(this, result.Rewards));
                }

                if (result.resultCards != null)
                    foreach (var c in result.resultCards)
                        _cardManager.UpdateUserCard(c);

                if (result.addedCards != null)
                    foreach (var aC in result.addedCards)
                        _cardManager.AddCard(new VOCard() { Id = aC.CardId }, aC.AddedAmount);

                if (result.card_amount != null)
                {
                    _cardManager.AddCard(new VOCard() { Id = result.card_amount.CardId }, result.card_amount.Count);
                }

                // Runs the target's success or failure handling, which may publish entity messages
                // or remove the entity.
                if (targetEntity != null)
                {
                    UpdateTargetEntity(targetEntity, result, currentBatchEntry);
                }

                if (result.balance != null)
                {
                    BalanceGranted(resultX, resultY, result.balance);
                }

                if (result.dropped_resources != null && _productManager != null)
                {
                    foreach (var dropRes in result.dropped_resources)
                    {
                        _productManager.DropProduct(dropRes, resultX, resultY);
                    }
                }

                // Confirmation runs last for each entry, after all other effects of that result
                // have been applied, and follows the result's success flag.
                if (currentBatchEntry.ServerConfirmation != null)
                {
                    if (result.success)
                        currentBatchEntry.ServerConfirmation.ServerConfirmed();
                    else
                        currentBatchEntry.ServerConfirmation.ServerCanceled();
                }

                ++curIdx;
            }

            executedBatch.Reset();
        }

        /// <summary>
        /// Virtual hook that receives the cell of the granting action. The base version ignores the
        /// cell and forwards the XP to the level provider.
        /// </summary>
        protected virtual void XpGranted(int cellX, int cellY, ReceivedXp xp)
        {
            _levelProvider.GrantedXp(xp);
        }

        /// <summary>
        /// Virtual hook that works like XpGranted: the cell is available to overrides, and the base
        /// version only updates the balance.
        /// </summary>
        protected virtual void BalanceGranted(int cellX, int cellY, BalanceChange balanceChange)
        {
            _paymentManager.UpdateBalance(balanceChange);
        }

        /// <summary>
        /// Chooses the message to publish by the action name's prefix: "create"/"build" (built,
        /// flagging whether XP came with it), "update" (moved), and "remove" or the two sell
        /// actions (removing). For removals, the message is published before the entity leaves its
        /// EntityManager, so subscribers still see it in place.
        /// </summary>
        protected virtual void ActionDone(string action, GalsaNia.Core.Game.Entities.GameEntity targetEntity, VOCard c, ReceivedXp xp)
        {
            if (action.Substring(0, 6) == "create" || action.Substring(0, 5) == "build")
            {
                _bus.Publish(new Messages.GameEntityBuiltMessage(this, targetEntity, c, xp != null));
            }
            else if (action.Substring(0, 6) == "update")
            {
                _bus.Publish(new Messages.GameEntityMovedMessage(this, targetEntity, c));
            }
            else if (action.Substring(0, 6) == "remove" || action == "sellAnimal" || action == "sellPlant")
            {
                _bus.Publish(new Messages.GameEntityRemovingMessage(this, targetEntity, c));
                targetEntity.EntityManager.RemoveEntity(targetEntity);
            }
            else if (action.Substring(0, 6) == "update")
            {
                _bus.Publish(new Messages.GameEntityUpdatedMessage(this, targetEntity, c));
            }
            else if (action == "useBulldozer")
            {
            }
        }

        /// <summary>
        /// A failed create/build ends the current input mode as deliberate. If the reason is
        /// "maxBuildAmount", an error popup shows the limit and the card's translated name.
        /// </summary>
        protected virtual void ActionFailed(ExecutionBatchResult result, ExecutionBatchEntry entry)
        {
            var action = result.action;

            if (action.Substring(0, 6) == "create" || action.Substring(0, 5) == "build")
            {
                _inputManager.StopInputMode(InputModeStop.Deliberate);

                if (result.FailureReason == "maxBuildAmount")
                {
                    JToken maxConstituteAmount;
                    // The limit from the card's info token wins. If the token has no
                    // "max_build_amount", the card's own max_build_amount field is used instead.
                    result.ResultCard.CardInfoToken.TryGetValue("max_build_amount", out maxConstituteAmount);

                    _bus.Publish(
                        new ShowPopupMessage(
                        this,
                        new NotificationConfig(
                        typeof(StandardNotification),
                        new[]
                            {
                                new NotificationButton(
                                    "   " + Loca.Get("alert_button_ok") + "   ",
                                    null,
                                    true,
                                    null,
                                    "button_ok")
                            },
                        new StandardNotificationData()
                        {
                            Title = Loca.Get("general_error"),
                            Content = Loca.Get("popup_error_max_build_amount_reached_text", "amount", 
                            maxConstituteAmount!= null? maxConstituteAmount.ToString():result.ResultCard.max_build_amount.ToString(), "name", result.ResultCard.Translation)
                        })));
                }
            }
            else if (action.Substring(0, 6) == "update")
            {

            }
            else if (action == "useBulldozer")
            {

            }
            else if (action == "harvestPlant")
            {
                // For harvest failures, the server's failure reason is passed straight to the
                // product manager's popup.
                _productManager.ShowSpaceExceededPopup(result.FailureReason);
            }
        }

        /// <summary>
        /// The target's own ActionDone/ActionFailed runs before the manager's handling, so for a
        /// removal the target reacts while it is still registered with its EntityManager.
        /// </summary>
        protected virtual void UpdateTargetEntity(GalsaNia.Core.Game.Entities.GameEntity targetEntity, ExecutionBatchResult currentResult, ExecutionBatchEntry batchEntry)
        {
            if (currentResult.success)
            {
                batchEntry.Target.ActionDone(currentResult);
                ActionDone(currentResult.action, targetEntity, currentResult.ResultCard, currentResult.granted_xp);
            }
            else
            {
                batchEntry.Target.ActionFailed(currentResult);
                ActionFailed(currentResult, batchEntry);
            }
        }

        protected virtual void UpdateObjects(JToken objects, string action)
        {
            // Object updates always go to the player's own park, whichever instance is currently
            // shown.
            this.InstanceManager.Own.ParkManager.UpdateEntitiesWithData(objects);
        }

        /// <summary>
        /// Looked up through the service locator on every access rather than being cached.
        /// </summary>
        private IInstanceManager InstanceManager
        {
            get
            {
                return ServiceLocator.Instance.GetService<IInstanceManager>();
            }
        }
    }
}
