/*
 * Gives each park entity a module that holds its prototype template and server data. Create,
 * update and remove requests become action dictionaries queued on the immediate execution batch,
 * and the server's results are applied back to the data. Subclasses supply the action names and
 * extra fields through protected hooks, and placement triggers sound, dust and heart effects. The
 * generic subclass keeps typed references to the same template and data for callers that need the
 * concrete types.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galsania.Quatatia.WebServices.Batches;
using UnityEngine;
using GalsaNia.Core.WebServices;
using Assets.Quatatia.Park.Factories;
using Galsania.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Park {
	/// <summary>
	/// Stores the same template and data objects passed to the base constructor, typed as TTemplate
	/// and TData, so subclasses can read them without casts.
	/// </summary>
	public class ParkObjectDataProvider<TTemplate,TData> : ParkObjectDataProvider 
        where TTemplate :  VOParkObjectTemplate 
        where TData : VOParkObject {
	    protected TTemplate template;
	    protected TData data;

        protected ParkObjectDataProvider(GameEntity owner,
                           TTemplate template,
                           TData data,
                           GameEntityType type,
                           ExecutionBatchManager executionBatchManager)
            : base(owner,template,data,type,executionBatchManager) {

            this.template = template;
            this.data = data;
        }

	    public TTemplate Template {
	        get {
	            return this.template;
	        }
	    }

	    public TData Data {
	        get {
	            return this.data;
	        }
	    }
	}

	public class ParkObjectDataProvider: IGameEntityModule, IContextMenuNameProvider, ITemplateNameProviderModule, IGameEntityDataProvider, IExecutionBatchTarget {
        
        protected VOParkObjectTemplate _template;
		private VOParkObject _data;

        private GameEntityType _gameEntityType;

        protected ExecutionBatchManager _executionBatchManager;

		/// <summary>
		/// The action names sent to the server. This class leaves them null for subclasses to set,
		/// and ActionDone compares results against removalAction.
		/// </summary>
		protected string removalAction = null;
		protected string updateAction = null;
		protected string createAction = null;

		protected string _defaultSound;
		protected string _placementSound;

        protected IUserLevelProvider _userlevel;

		protected ParkObjectDataProvider(GameEntity owner, VOParkObjectTemplate template, VOParkObject deco, GameEntityType type, ExecutionBatchManager executionBatchManager) {
            _template = template;
            _data = deco;
            _gameEntityType = type;
            _executionBatchManager = executionBatchManager;
            Owner = owner;

			// Both sounds are "place_building" unless a subclass changes them.
			_defaultSound = "place_building";
            
			_placementSound = "place_building";

            _userlevel = ServiceLocator.Instance.GetService<IUserLevelProvider>();

		}

        /// <summary>
        /// Reachable only through the interface, it reports the entity type string rather than a
        /// name taken from the template.
        /// </summary>
        string ITemplateNameProviderModule.TemplateName {
            get {
                return _gameEntityType.TypeString;
            }
        }

        public VOParkObjectTemplate Template {
		    get { 
		        return _template;
		    }
		}

		public GameEntity Owner { get; set;}
		public bool IsRemoving = false;

        /// <summary>
        /// The position is synced first, so the batch entry uses the entity's current cell. The
        /// dictionary holds action and id plus any hook data; a hook must not reuse these keys,
        /// because Dictionary.Add throws on a duplicate key.
        /// </summary>
        public virtual void CommitEntityRemoval() {
			UpdatePosition();
		    var list = new Dictionary<string,object>(); 
			list.Add("action", removalAction);
			list.Add("id", this._data.id);
			AddRemovalData(list);
		    StandardExecutionBatch.AddBatchActionForEntity(
						this,
						this._data.cell_x,
						this._data.cell_y,
						list								
			);
		}

        protected virtual void AddRemovalData(Dictionary<string,object> list) {
		}

		/// <summary>
		/// Sends the current position and flip state. Sound, smoke and hearts are called directly
		/// rather than through ShowPlacementEffects, so an override of that method does not affect
		/// updates.
		/// </summary>
		public virtual void CommitUpdate(IPlacementInputMode placement = null) {
			UpdatePosition();

			var list = new Dictionary<string,object>();
			list.Add("action", updateAction);
			list.Add("id", this._data.id);
			list.Add("cell_x", this._data.cell_x);
			list.Add("cell_y", this._data.cell_y);
			list.Add("flipped", this._data.flipped);
			AddUpdateData(list);
		    StandardExecutionBatch.AddBatchActionForEntity(
				this,
				this._data.cell_x,
				this._data.cell_y,
				list,
                placement
			);
		    PlayPlacementSound();
			ShowSmoke();
			ShowHearts();
		}
		protected virtual void AddUpdateData(Dictionary<string,object> list) {
		}

		/// <summary>
		/// Sends the template's id as prototype_id instead of an object id. Effects go through the
		/// virtual ShowPlacementEffects.
		/// </summary>
		public  void CommitEntityCreation(IPlacementInputMode placement = null) {
			UpdatePosition();
		    var list = new Dictionary<string,object>(); 
			list.Add("action", createAction);
            list.Add("prototype_id", _template.id);
			list.Add("cell_x", this._data.cell_x);
			list.Add("cell_y", this._data.cell_y);
			list.Add("flipped", this._data.flipped);
			AddCreationData(list);
		    StandardExecutionBatch.AddBatchActionForEntity(
				this,
				this._data.cell_x,
				this._data.cell_y,
				list,
                placement
			);
			ShowPlacementEffects();
		}

        protected virtual void ShowPlacementEffects() {
			PlayPlacementSound();
			ShowSmoke();
			ShowHearts();
		}

        private void ShowHearts() {
			// Hearts appear only for an entity that has a BabyModule and is not yet grown up.
			if (Owner != null && Owner.HasModule<BabyModule>() && !Owner.GetModule<BabyModule>().IsGrownUp()) {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.BabyPlacementEffect)
				{
					GameCell = Owner.Spatial.Cell
				});
			}
		}

        protected virtual void AddCreationData(Dictionary<string,object> list) {
		}

        /// <summary>
        /// A null token leaves the data unchanged; otherwise the token's JSON is populated into the
        /// existing data object.
        /// </summary>
        public virtual void UpdateData(JToken jToken) {
            if (jToken == null) return;
            RemoteServices.Converter.PopulateObject(_data, jToken.ToString(Formatting.None), true);
        }

		protected void ShowSmoke() {
			// Dust appears only for "buildings" and "enclosures" entities and covers all of their
			// occupied cells.
			if (Owner != null && ((string)_gameEntityType == "buildings" || (string)_gameEntityType == "enclosures")) {
				ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.PlacementDustEffect)
				{
					EffectTarget = Owner,
					GameCells = Owner.Spatial.OccupiedCells
				});
			}
		}

        /// <summary>
        /// With an owner, the sound plays on its SoundModule, and an owner without that module
        /// stays silent. Without an owner, the global sound manager plays it.
        /// </summary>
        protected void PlaySound(string soundName) {
            if (Owner != null) {
                SoundModule soundModule = Owner.GetModule<SoundModule>();
                if (soundModule != null) {
					soundModule.PlaySound(soundName);
                }
            }
            else {
				ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(soundName);
            }
        }
		public void PlaySound() {
			PlaySound(_defaultSound);
		}
		protected void PlayPlacementSound() {
			PlaySound(_placementSound);
		}

		/// <summary>
		/// Without an owner, the stored position and flip state are kept as they are.
		/// </summary>
		protected void UpdatePosition() {
			if (Owner == null) return;
			_data.cell_x = Owner.Spatial.Cell.X;
			_data.cell_y = Owner.Spatial.Cell.Y;
			_data.flipped = Owner.Spatial.Flipped;
		}

		public GameEntity GetEntity() {
			return Owner;
		}

        /// <summary>
        /// The returned data is applied first, so the XP effect uses the updated cell coordinates.
        /// The XP effect appears only for nonzero XP on an action whose lowercased name contains
        /// "create".
        /// </summary>
        public virtual void ActionDone(ExecutionBatchResult result) {
            UpdateData(result.data);
            if (result.action == removalAction)
            {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new HideContextMenuMessage(this, Owner));
            }

            if (result.granted_xp != null && result.granted_xp.XpGranted != 0 && result.action.ToLower().Contains("create")) {
                ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowEffectMessage(this, EffectType.XpGainEffect) {
                    GameCell = Cell.GetCell(_data.cell_x, _data.cell_y),
                    Amount = result.granted_xp.XpGranted
                });
            }

        }

        /// <summary>
        /// Data returned with a failed action is applied to the entity as well.
        /// </summary>
        public virtual void ActionFailed(ExecutionBatchResult result) {
            UpdateData(result.data);
        }

		public int CardId {
			get {
				return _template.card_id;
			}
		}
        public int Id {
		    get { 
		        return _data.id;
		    }
		}
        /// <summary>
        /// True only for positive ids, so an entity whose data has no server-assigned id yet
        /// reports false.
        /// </summary>
        public bool IsServerKnown {
            get { 
				return _data.id > 0;				
            }
        }

        public GameEntityType GameEntityType {
            get {
                return _gameEntityType;
            }
        }

        public string GameObjectType {
            get {
                return _template.game_object_type;
            }
        }

        /// <summary>
        /// Null when the provider was built without an execution batch manager.
        /// </summary>
        public ExecutionBatch StandardExecutionBatch {
            get {
                return _executionBatchManager != null ? _executionBatchManager.ImmediateBatch : null;
            }
        }

        /// <summary>
        /// The localization key is the game object type plus "_name"; for example, the type
        /// "fountain" looks up "fountain_name".
        /// </summary>
        public virtual string GetName() {
			return Loca.Get(_template.game_object_type + "_name");
		}
	}
}
