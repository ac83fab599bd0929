/*
 * Drives the construction phase of a park entity. It shows and hides the accelerate and finish
 * pins, and keeps a countdown label up to date. UpdateSimulation is polled and compares the
 * construction data's completion and acceleration times with the clock, but only for the player's
 * own instance. Pin clicks and the context-menu button queue actions on the lazy execution batch.
 * ActionDone and ActionFailed then apply the returned data, clear the pending-finish flag and, on
 * a confirmed finish, mark the building completed and announce it. The nested provider feeds the
 * scrolling countdown message and ends it through its Kill event.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using GalsaNia.Core.Service;
using Assets.Quatatia.Park.Factories;
using Galsania.Quatatia.WebServices.Batches;
using Galsania.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Park.EntityModules
{
    public class ConstructionModule : IDisposable, IGameEntityModule, IContextMenuButtonProvider, ISimulationListener, IPinActionHandler, IVisualStateProvider, IExecutionBatchTarget
    {
		private const string PIN_ACCELERATE = "accelerate";
        private const string PIN_FINISH = "finish";

		/// <summary>
		/// Incremented in the constructor and decremented only in the finalizer.
		/// </summary>
		public static int InstanceCount;

		private IConstructionData _data;
		private GameEntity _entity;
		private IMessageBus _messageBus;
		private ExecutionBatchManager _executionBatchManager;
		private IInstanceManager _instance;
		private ConstructionModuleTimeStateProvider _timeText;
		/// <summary>
		/// Set when a finish action is queued and cleared by either batch result, so the finish pin
		/// is not shown again while the request is pending.
		/// </summary>
		private bool _finishRequested;
        /// <summary>
        /// Administration, breeding and transport buildings never get the finish pin, even after
        /// their completion time has passed.
        /// </summary>
        private bool _isFeatureBuilding;

        [NonSerialized]
        private bool _disposed;

        public ConstructionModule(IConstructionData data, GameEntity entity, IMessageBus messageBus, ExecutionBatchManager executionBatchManager, IInstanceManager instance)
        {
			_messageBus = messageBus;
        	_data = data;
			_entity = entity;
            _executionBatchManager = executionBatchManager;
            _instance = instance;
            if (entity.HasModule<BuildingDataProvider>()) {
                var dp = entity.GetModule<BuildingDataProvider>();
                _isFeatureBuilding = dp.BuildingType == BuildingType.ADMINISTRATION || dp.BuildingType == BuildingType.BREEDING || dp.BuildingType == BuildingType.TRANSPORT;
            }

        	InstanceCount++;
        }

        /// <summary>
        /// Pins, sound, visual state and the countdown position all read Owner, while batch results
        /// update the entity passed to the constructor; both need to be set for the module to work.
        /// </summary>
        public GameEntity Owner { get; set; }
        public IConstructionData Data
        {
            get { return _data; }
        }

        public Cell GetPinCell()
        {
            return Owner.Spatial.Cell;
        }

        /// <summary>
        /// Both pin actions hide the pin that was clicked at the end. Names other than the two
        /// constants only hide that pin.
        /// </summary>
        public void CommitPinAction(string pinName)
        {
            if (pinName == PIN_ACCELERATE)
            {
                var para = new Dictionary<string, object>();
                para.Add("action", "accelerateBuilding");

                para.Add("id", _data.id);

                _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, _data.cell_x, _data.cell_y, para);

                // Locally restarts the acceleration cooldown from AccelerationInterval and moves
                // completion earlier by AccelerationBonus seconds, without waiting for the server
                // result.
                _data.AccelerationTime = new DeltaTime(_data.AccelerationInterval);
                _data.CompletionTime.Add(TimeSpan.FromSeconds(-1*(double)_data.AccelerationBonus));

                Owner.GetModule<SoundModule>().PlaySound("accelerate_building");

				// The effect amount is the bonus in minutes, shown as a gain, e.g. a bonus of 300
				// gives an Amount of -5.
				_messageBus.Publish(new ShowEffectMessage(this, EffectType.TimeGainEffect) { Amount = -(_data.AccelerationBonus / 60), GameCell = Owner.Spatial.Cell });
            }
            else if (pinName == PIN_FINISH)
            {
                _finishRequested = true;

                var para = new Dictionary<string, object>();
                para.Add("action", "buildingFinished");

                para.Add("id", _data.id);

                _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, _data.cell_x, _data.cell_y, para);
            }

            Owner.GetModule<PinModule>().HidePin(pinName);
        }


        public void AdvanceSimulation(ParkState state)
        {
        }

        /// <summary>
        /// Does nothing for entities with no completion time except hide the finish pin; for other
        /// players' instances it only tears down a running countdown.
        /// </summary>
        public void UpdateSimulation()
        {
            var now = DateTime.Now;

            if (_data.CompletionTime != null)
            {
				if (_instance.IsOwn) {
					// The accelerate pin appears only while construction is still running and the
					// acceleration cooldown has already expired.
					if (_data.CompletionTime.DateTime > now && _data.AccelerationTime.DateTime < now)
					{
						Owner.GetModule<PinModule>().ShowPin(PIN_ACCELERATE, 1);
					}

					// The countdown label is created once and reused until completion time passes,
					// when it is ended and set to null.
					if (_timeText == null && _data.CompletionTime.GetRemainingSeconds() > 0)
					{
						_timeText = new ConstructionModuleTimeStateProvider(this);
						_messageBus.Publish<ShowScrollingMessageMessage>(new ShowScrollingMessageMessage(this, _timeText, Color.white, new Color(1, 1, 1, 0), 0.0f, -1, new Vector2(0, -60), true));
					}

					if (_data.CompletionTime.GetRemainingSeconds() <= 0)
					{
						if (_timeText != null)
						{
							_timeText.End();
							_timeText = null;
						}

						// The finish pin replaces the accelerate pin once time is up. It stays
						// hidden if the building is already completed, a finish request is still
						// pending, or the building is a feature building.
						if (!Data.Completed && !_finishRequested && !_isFeatureBuilding)
						{
							Owner.GetModule<PinModule>().ShowPin(PIN_FINISH, 1);
							Owner.GetModule<PinModule>().HidePin(PIN_ACCELERATE);
						}
						else
						{
							Owner.GetModule<PinModule>().HidePin(PIN_FINISH);
						}
					}
				} else if (_timeText != null) {
					_timeText.End();
					_timeText = null;
				}
            }
            else
            {
                Owner.GetModule<PinModule>().HidePin(PIN_FINISH);
            }
        }

        public GameEntity GetEntity()
        {
            return _entity;
        }

        /// <summary>
        /// The server data is applied before the action is inspected, so Completed is set on top of
        /// the refreshed data.
        /// </summary>
        public void ActionDone(ExecutionBatchResult result)
        {
            _entity.GetModule<IGameEntityDataProvider>().UpdateData(result.data);
            if (result.action == "buildingFinished")
            {
                _finishRequested = false;

                Data.Completed = true;

                var bdp = Owner.GetModule<BuildingDataProvider>();

                if (bdp != null)
                {
                    // The finished message carries the card looked up by the building's CardId;
                    // entities without a building data provider are only marked completed.
                    _messageBus.Publish(new GameEntityFinishedMessage(this, Owner, ServiceLocator.Instance.GetService<ICardManager>().GetCard(bdp.CardId)));
                    bdp.UpdateSimulation();
                }
            }
        }

        public void ActionFailed(ExecutionBatchResult result)
        {
            // Clearing the flag lets UpdateSimulation offer the finish pin again after a failed
            // request.
            if (result.action == "buildingFinished")
            {
                _finishRequested = false;
            }

            _entity.GetModule<IGameEntityDataProvider>().UpdateData(result.data);
        }

        private void OnAccelerateDisabledClicked(ContextMenuButton b)
        {

        }

        /// <summary>
        /// Yields a single accelerate button, and only while under construction. It is enabled when
        /// MayAccelerate is set, and its tooltip key is suffixed _active or _inactive.
        /// </summary>
        public IEnumerable<ContextMenuButtonConfig> GetButtons()
        {
            if (_data.UnderConstruction)
            {
				// The tooltip amount is the remaining acceleration cooldown rounded up to whole
				// minutes, e.g. 90 seconds left gives 2.
				yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, 
					"icon_building_accelerate", 
					OnAccelerate, _data.MayAccelerate,
					Loca.Get("tt_context_menu_construction_accelerate" + (_data.MayAccelerate ? "_active" : "_inactive"), new string[] { "amount", Math.Ceiling((_data.AccelerationTime.DateTime - DateTime.Now).TotalMinutes) + ""}), true, -1, OnAccelerateDisabledClicked);
				
			}
        }

        private void OnAccelerate(ContextMenuButton button)
        {
            CommitPinAction(PIN_ACCELERATE);
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Safe to call more than once because of the _disposed guard; the countdown label is ended
        /// only on an explicit Dispose, not from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
            {
                return;
            }

            if (explicitCall)
            {
                if (_timeText != null)
                {
                    _timeText.End();
                }
            }

            _disposed = true;
        }

        #endregion

        ~ConstructionModule()
        {
            Dispose(false);
        	InstanceCount--;
        }

        #region IVisualStateProvider implementation

        public bool HasVisualState(string state)
        {
            if (Owner != null)
            {
                if (state == "constructing")
                {
                    // An entity counts as constructing while it is not being dragged and its data
                    // is not completed; any other state name, or a missing Owner, gives false.
                    return Owner.CurrentState != GameEntityState.Drag && !Data.Completed;
                }
            }
            return false;
        }

        #endregion

        public class ConstructionModuleTimeStateProvider : IScrollingMessageStateProvider
        {
            /// <summary>
            /// The interface event is forwarded to the private KillInvoker so that End can raise
            /// it.
            /// </summary>
            event EventHandler IScrollingMessageStateProvider.Kill
            {
                add { KillInvoker += value; }
                remove { KillInvoker -= value; }
            }

            private event EventHandler KillInvoker;

            private readonly ConstructionModule _subject;

            public ConstructionModuleTimeStateProvider(ConstructionModule subject)
            {
                _subject = subject;
            }

            public string Icon
            {
                get
                {
                    return "sanduhr";
                }
            }

            public string Text
            {
                get
                {
                    // Negative remaining time is clamped to zero, so the label stops at zero
                    // instead of counting past completion.
                    return DateUtils.timeSpanString((_subject._data.CompletionTime.GetRemainingSeconds() <= 0 ? 0 : _subject._data.CompletionTime.GetRemainingSeconds()), true);
                }
            }

			public Cell Cell {
				get {
					return _subject._entity.Spatial.Cell;
				}
			}

            public Vector3 WorldPosition
            {
                get
                {
                    Vector3 position;
                    position = new Vector3();
                    foreach (Cell cell in _subject.Owner.Spatial.OccupiedCells)
                    {
                        // Each occupied cell adds its centre, with grid Y mapped to negative world
                        // Z at a fixed height of 2. Cells (0,0) and (1,0) average to (1, 2, -0.5).
                        position += new Vector3(cell.X + 0.5f, 2, -cell.Y - 0.5f);
                    }
                    position /= _subject.Owner.Spatial.OccupiedCells.Count;
                    return position;
                }
            }

            protected virtual void OnKill()
            {
                var handler = KillInvoker;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Raises Kill for whoever subscribed through the interface event, which ends the
            /// scrolling message.
            /// </summary>
            public void End()
            {
                OnKill();
            }

            public int? FontSize
            {
                get { return 16; }
            }
        }

    }
}
