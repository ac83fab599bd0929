/*
 * Drives the park's short-lived visuals from message-bus requests. Resource icons and cards fly
 * from a grid cell or screen point to HUD targets, placement footprints puff smoke and dust, and
 * queued IEffect objects are started from Update. A ShowEffects flag goes off during loading
 * screens, cloud transitions and opened windows, and back on when they end. It decides whether
 * queued effects start and whether card drops are kept. Most Show* handlers instead require
 * ShowEffectsOverride, which only a settings change sets, or ForceShowEffects. Handlers and
 * services exist only after registerServices has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Settings.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Modules.Friends.Messages;
using GalsaNia.Core.Messages;


namespace GalsaNia.Quatatia.Modules.Effects
{
    public class EffectManager : ViewModelBehavior
    {
		public RectTransform RootCanvasRect;
		public Transform OverlayParent;
		public Transform EffectsBehindWindow;

        /// <summary>
        /// Prefabs assigned on the component and cloned once per effect; most spawners return
        /// without spawning when theirs is null.
        /// </summary>
        public GameObject ResourceGainEffect;
        public GameObject ResourceAddEffect;
        public GameObject DroppedCardEffect;
        public GameObject BoosterRedeemEffect;
        public GameObject CardRevealEffect;
        public GameObject DustPlacementEffect;
        public GameObject PinDestructionEffect;
        public GameObject ScrollingTextEffect;

        private GameObject PinClickedEffect;
        private GameObject TrashCollectedEffect;
		private GameObject PlacementEffect;
        private GameObject AnimalPinEffect;
        private GameObject BabyPlacementEffect;
        private GameObject StarCollectedEffect;
        private GameObject WaterEffect;

        public GameObject CircleProgressEffect;

        /// <summary>
        /// HUD anchors whose world positions are flight destinations: cards by type go to
        /// CardPartTarget, MoneyTarget or CardTarget, coin and XP icons to MoneyTarget and
        /// XpTarget, and collected resources to ResourceTarget.
        /// </summary>
        public RectTransform FoodTarget;
        public RectTransform ResourceTarget;
        public RectTransform MoneyTarget;
        public RectTransform XpTarget;
        public RectTransform CardTarget;
        public RectTransform CardPartTarget;

        private ISoundManager _soundManager;
        private PopupManager _popupManager;

		public Vector3 GameObjectToCameraOffset = new Vector3 (24f, 0f, -24f);

		/// <summary>
		/// Starts false, so effects queued before the park is initialized or a loading screen is
		/// hidden wait in the queue.
		/// </summary>
		private bool _showEffects = false;
        /// <summary>
        /// Starts false and is set true by any settings change, never reset; while it and
        /// ForceShowEffects are both false, resource, card, redeem and ShowEffectMessage requests
        /// are dropped.
        /// </summary>
        public bool ShowEffectsOverride { get; private set; }
        /// <summary>
        /// Bypasses both gates: the ShowEffects getter and the override checks in the Show*
        /// handlers.
        /// </summary>
        public bool ForceShowEffects = false;
		/// <summary>
		/// Set while a loading screen or cloud transition is up; it stops navigation and popup
		/// closes from turning effects back on.
		/// </summary>
		private bool _loadingScreenActive = false;
		/// <summary>
		/// Records whether the last Navigate was a Show, so a popup closing over an open window
		/// leaves effects off.
		/// </summary>
		private bool _windowOpen = false;

        /// <summary>
        /// Reads as on when either the internal flag or ForceShowEffects is set. The setter logs
        /// and publishes only on a real change of the internal flag, and publishes that flag rather
        /// than the combined value, so with ForceShowEffects true a switch-off still announces
        /// false.
        /// </summary>
        private bool ShowEffects { get { return _showEffects || ForceShowEffects; } 
			set { if(_showEffects != value){
					_showEffects = value;
					GalsaNia.Core.Utils.Logger.Log("[Effects] ShowEffects: " + value);
					_bus.Publish(new ToggleEffectsMessage(this, _showEffects));
					}
				} }

        /// <summary>
        /// Resolves the sound service and the scene's PopupManager, then subscribes every handler;
        /// OnClosePopup reads the popup manager, so this must run before any popup-close message
        /// arrives.
        /// </summary>
        protected override void registerServices()
        {
            base.registerServices();
            
            _soundManager = _serviceLocator.GetService<ISoundManager>();

            _popupManager = FindObjectOfType<PopupManager>();

            _bus.Subscribe<ParkMessage>(OnParkInitialized);
            _bus.Subscribe<Navigate>(OnNavigate);
            _bus.Subscribe<ShowPopupMessage>(OnShowPopup);
            _bus.Subscribe<PopupClosedMessage>(OnClosePopup);
			_bus.Subscribe<ShowLoadingScreenMessage>(OnShowLoadingScreen);
			_bus.Subscribe<HideLoadingScreenMessage>(OnHideLoadingScreen);
			_bus.Subscribe<EffectMessage>(OnEffect);
			_bus.Subscribe<HidePinMessage>(OnHidePin);
			_bus.Subscribe<ShowCloudLoadingScreenMessage>(OnShowClouds);
			_bus.Subscribe<HideCloudLoadingScreenMessage>(OnHideClouds);
            _bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched);
            _bus.Subscribe<SettingsChangedMessage>(OnSettignsChanged);
            _bus.Subscribe<ShowCardPartRedeemEffectMessage>(OnShowCardPartRedeemEffect);
            _bus.Subscribe<ShowCollectResourceEffectMessage>(OnShowResourceEffect);
            _bus.Subscribe<ShowCollectCardEffectMessage>(OnShowDroppedCardEffect);
            _bus.Subscribe<ShowBoosterRedeemEffectMessage>(OnShowBoosterRedeemEffect);
            _bus.Subscribe<ShowEffectMessage>(OnShowEffect);
        }

		/// <summary>
		/// Null effects are dropped; others wait in FIFO order until Update sees ShowEffects on.
		/// </summary>
		private void OnEffect(EffectMessage msg){
			var effect = msg.Effect;
			if(effect == null){
				return;
			}
			_effects.Enqueue(effect);
		}

		Queue<IEffect> _effects = new Queue<IEffect>();

		/// <summary>
		/// Drains the whole queue in one frame; visual effects are reparented under OverlayParent
		/// before Start so they draw in the overlay.
		/// </summary>
		private void StartQueuedEffects(){
			while(_effects.Count > 0){
				var effect = _effects.Dequeue();
				if(effect is IVisualEffect){
					(effect as IVisualEffect).SetParent(OverlayParent);
				}
				effect.Start();
			}
		}

		/// <summary>
		/// While effects are hidden nothing is dequeued, so everything requested meanwhile starts
		/// together on the first frame they are shown again.
		/// </summary>
		void Update(){
			if(!ShowEffects){
				return;
			}
			StartQueuedEffects();
		}

		/// <summary>
		/// Grid Y runs along negative world Z, so cell (X, Y) is projected from world (X, 0, -Y).
		/// Viewport 0–1 coordinates are then scaled by the root canvas size into canvas units from
		/// the bottom-left, e.g. viewport (0.5, 0.25) on a 1920×1080 canvas gives (960, 270, 0).
		/// Depth is discarded.
		/// </summary>
		Vector3 CellToScreen(Cell cell){
			var pos = Camera.main.WorldToViewportPoint(new Vector3(cell.X, 0f, -cell.Y));
			pos.x *= RootCanvasRect.rect.width;
			pos.y *= RootCanvasRect.rect.height;
			pos.z = 0;
			return pos;
		}

		void OnHidePin(HidePinMessage message){
		}

		/// <summary>
		/// The cell is converted to canvas coordinates and the icon, labelled with the amount,
		/// flies to ResourceTarget.
		/// </summary>
		private void OnShowResourceEffect(ShowCollectResourceEffectMessage msg)
        {
            if (!ShowEffectsOverride && !ForceShowEffects)
            {
                return;
            }

			Vector3 targetPosition = CellToScreen(msg.Position);

            ShowResourceEffect(targetPosition, msg.Amount, msg.Sprite, ResourceTarget.position, true);
        }

        private void OnShowDroppedCardEffect(ShowCollectCardEffectMessage msg)
        {
            if (!ShowEffectsOverride && !ForceShowEffects)
            {
                return;
            }
            ShowCardEffect(msg.Position, msg.Card);
        }

        /// <summary>
        /// Besides the caller's override check this also needs ShowEffects, so a card dropped
        /// during a loading screen or an open window is discarded rather than queued.
        /// </summary>
        private void ShowCardEffect(Cell position, ICard card)
        {
            if (ResourceGainEffect == null || !ShowEffects) return;

			Vector3 screenPoint = CellToScreen(position);

            StartCoroutine(StartRandomMoveTo(card, screenPoint, DroppedCardEffect));
        }

        /// <summary>
        /// Coroutine shared by drops and redeems. The card is assigned before any delay, so it sits
        /// visible at its start point while waiting and the flight begins afterwards.
        /// useLocalPosition picks canvas coordinates from CellToScreen; otherwise the point is a
        /// world position carried by a message. Part cards go to CardPartTarget, Money to
        /// MoneyTarget, anything else to CardTarget.
        /// </summary>
        private IEnumerator StartRandomMoveTo(ICard card, Vector3 screenPoint, GameObject EffectPrefab, bool useLocalPosition = true, float delaySeconds = 0, bool showDropEffect = true, OnMoveTargetReached onTargetReached = null)
        {
            if (showDropEffect)
            {
                // The integer Random.Range excludes its upper bound, so index 0 or 1 picks a left
                // shift of 0.1–0.2 or a right shift of the same size.
                float[] randomOffset = { Random.Range(-0.2f, -0.1f), Random.Range(0.1f, 0.2f) };        
                screenPoint.x = screenPoint.x + randomOffset[Random.Range(0, 2)];    
            }
            GameObject go = Instantiate(EffectPrefab);
            // worldPositionStays false keeps the prefab's local layout under this transform before
            // its position is set.
            go.transform.SetParent(this.transform, false);
            if (useLocalPosition)
            {
                go.transform.localPosition = screenPoint;
            }
            else
            {
                go.transform.position = screenPoint;
            }
            CardViewModel vm = go.GetComponentInChildren<CardViewModel>();
            vm.Card = card;
			
			if(delaySeconds > 0)
			{
				yield return new WaitForSeconds(delaySeconds);
			}

            
            if (card.type == GalsaNia.Quatatia.Modules.Cards.CardType.Part)
            {
                    go.GetComponent<RandomMoveTo>().StartMove(CardPartTarget.position, true, onTargetReached, showDropEffect, true, 0.4f, 0.3f, 2f);
            }
            else if (card.type == GalsaNia.Quatatia.Modules.Cards.CardType.Money)
            {
                 go.GetComponent<RandomMoveTo>().StartMove(MoneyTarget.position, true, onTargetReached, showDropEffect, true, 0.4f, 0.3f, 2f);
            }
            else
            {
                go.GetComponent<RandomMoveTo>().StartMove(CardTarget.position, true, onTargetReached, showDropEffect, true, 0.4f, 0.3f, 2f);      
            }
            yield break;
        }


        /// <summary>
        /// Redeem flights skip the sideways jitter, honour the message's delay and pass its
        /// callback on to the mover.
        /// </summary>
        private void OnShowCardPartRedeemEffect(ShowCardPartRedeemEffectMessage msg)
        {
            if (!ShowEffectsOverride && !ForceShowEffects)
            {
                return;
            }
            StartCoroutine(StartRandomMoveTo(msg.Card, msg.ScreenPosition, DroppedCardEffect, false, msg.Delay, false, msg.OnTargetReached));
        }

        private void OnShowBoosterRedeemEffect(ShowBoosterRedeemEffectMessage msg)
        {
            if (!ShowEffectsOverride && !ForceShowEffects)
            {
                return;
            }
            StartCoroutine(StartRandomMoveTo(msg.Card, msg.ScreenPosition, BoosterRedeemEffect, false, msg.Delay, false, msg.OnTargetReached));
        }

		/// <summary>
		/// Dispatches on the effect type; a type with no case does nothing.
		/// </summary>
		void OnShowEffect(ShowEffectMessage m){
            if (!ShowEffectsOverride && !ForceShowEffects)
            {
                return;
            }
			switch(m.Effect){
			
			case EffectType.CardFlipEffect:
				StartCoroutine(WaitAndShowEffect(m.Delay, m.ScreenWorldPosition, CardRevealEffect));
				break;
			case EffectType.StarCollectedEffect:
				// Assigning parent keeps world placement, so the world position set next is where
				// the star appears.
				if(StarCollectedEffect != null)
				{
					GameObject star = Instantiate (StarCollectedEffect) as GameObject;
					star.transform.parent = this.transform;
					star.transform.position = m.ScreenWorldPosition;
					star.transform.localScale = Vector3.one;
				}
				break;
			case EffectType.BabyPlacementEffect:
                if (BabyPlacementEffect != null)
                {
                    var heart = Instantiate(BabyPlacementEffect) as GameObject;
                    // Placed in world space at the cell with no parent; sorting order 3 relies on
                    // a Renderer on the prefab root.
                    heart.transform.position = new Vector3(m.GameCell.X, 0f, -m.GameCell.Y);
                    heart.transform.localScale = Vector3.one;
                    heart.GetComponent<Renderer>().sortingOrder = 3;
                }
				break;
			case EffectType.PlacementSmokeEffect:
                // Smoke outlines only buildings and enclosures; other targets get nothing.
                if (PlacementEffect != null && (m.EffectTarget.HasModule<BuildingDataProvider>() || m.EffectTarget.HasModule<EnclosureDataProvider>()))
				{
					ShowSmokeEffect(m.GameCells);
				}
				break;
			case EffectType.MoneyGainEffect:
                ShowMoneyEffect(m.GameCell, m.ScreenWorldPosition, m.Amount);
				break;
			case EffectType.XpGainEffect:
                ShowXpEffect(m.GameCell, m.ScreenWorldPosition, m.Amount);
				break;
			// Unlike money and XP, happiness and time pass their start point as the destination,
			// so the icon has no HUD target.
			case EffectType.HappinessGainEffect:
                ShowHappinessEffect(m.GameCell, m.ScreenWorldPosition, m.Amount);
                break;
            case EffectType.TimeGainEffect:
                ShowTimeEffect(m.GameCell, m.ScreenWorldPosition, m.Amount);
                break;
			case EffectType.PlacementDustEffect:
				ShowPlacementDustEffect(m.GameCells);
				break;
			case EffectType.PinDestructionEffect:
				ShowPinDestructionEffect(m.GameCell);
				break;
			case EffectType.ScrollingTextEffect:
				ShowScrollingTextEffect(m.ScreenWorldPosition, m.TargetText);
				break;
            case EffectType.NPCSpawn:
                OnNPCSpawnEffect(m.GameCell);
                break;

			}

		}

        private void OnNPCSpawnEffect(Cell gameCell)
        {
            // Loaded from Resources on every spawn. The local position is set while it has no
            // parent, so it equals the world position (X, 0, -Y), and assigning parent afterwards
            // keeps it.
            var spawnEffect = (Instantiate(Resources.Load("Prefabs/Effects/NPCSpawn")) as GameObject);
            spawnEffect.transform.localPosition = new Vector3(gameCell.X, 0, -gameCell.Y);
            spawnEffect.transform.parent = transform;
            spawnEffect.transform.localScale = Vector3.one;
            spawnEffect.GetComponent<Renderer>().sortingOrder = 3;
        
        }

        /// <summary>
        /// Exits at once when the card reveal prefab is missing, otherwise waits the delay before
        /// spawning at the world position.
        /// </summary>
        private IEnumerator WaitAndShowEffect(float seconds, Vector3 cardPosition, GameObject effect)
		{
			if(CardRevealEffect == null){
				yield break;
			}

			yield return new WaitForSeconds(seconds);
			
			var card = Instantiate (effect) as GameObject;
			card.transform.parent = this.transform;
			card.transform.position = cardPosition;
			card.transform.localScale = Vector3.one;
		}


		/// <summary>
		/// Outlines a footprint: the cells' bounding box becomes an occupancy grid, and each
		/// occupied cell gets a cloud on every side whose neighbour lies outside the footprint or
		/// the box. Example: cells (5,7) and (6,7) give a 2×1 grid; the left cell gets up, left and
		/// down clouds and the right cell up, right and down, six in all. The bound checks come
		/// first in each condition, so the neighbour index never leaves the grid. An empty set
		/// makes the subtraction wrap to a 2×2 all-false grid, so no clouds appear.
		/// </summary>
		private void ShowSmokeEffect(CellSet cellSet)
		{
			int maxX = int.MinValue;
			int minX = int.MaxValue;
			int maxY = int.MinValue;
			int minY = int.MaxValue;
			foreach(Cell cell in cellSet)
			{
				maxX = Mathf.Max(cell.X, maxX);
				maxY = Mathf.Max(cell.Y, maxY);
				minX = Mathf.Min(cell.X, minX);
				minY = Mathf.Min(cell.Y, minY);
			}
			
			bool[,] xyOccupied = new bool[(maxX - minX) + 1, (maxY - minY) + 1];
			foreach(Cell cell in cellSet)
			{
				xyOccupied[cell.X - minX, cell.Y - minY] = true;
			}
			
			for(int x = 0; x < (maxX - minX) + 1; x++)
			{
				for(int y = 0; y < (maxY - minY) + 1; y++)
				{
					if(!xyOccupied[x,y])
						continue;
					if(maxX - minX <= x || !xyOccupied[x+1,y])
					{
						CreatePlacementCloud( new Vector2(x + minX, y + minY), Vector2.right );
					}
					if(maxY - minY <= y || !xyOccupied[x,y+1])
					{
						CreatePlacementCloud( new Vector2(x + minX, y + minY), Vector2.up );
					}
					if(x == 0 || !xyOccupied[x-1,y])
					{
						CreatePlacementCloud( new Vector2(x + minX, y + minY), -Vector2.right );
					}
					if(y == 0 || !xyOccupied[x,y-1])
					{
						CreatePlacementCloud( new Vector2(x + minX, y + minY), -Vector2.up );
					}
				}
			}
		}
		
		/// <summary>
		/// Clouds sit at the cell's far corner (x+1, 1, -y-1), shifted one more unit along +X when
		/// facing right and along -Z when facing up; cell (5,7) facing right lands at (7, 1, -8). Y
		/// rotation is 90° times facing.x, and up-facing clouds are flipped 180° about X. Left and
		/// down clouds get sorting order 0, right and up 3.
		/// </summary>
		private void CreatePlacementCloud( Vector2 position, Vector2 facing )
		{
			GameObject dustEffect = Instantiate(PlacementEffect);

			dustEffect.name = "DustParticle - Velocity: " + facing.ToString();
			dustEffect.transform.localPosition = new Vector3(position.x + 1, 1f, -position.y - 1) +
				(facing==Vector2.up?new Vector3(0,0,-1):(facing==Vector2.right?new Vector3(1,0,0):Vector3.zero));
			dustEffect.transform.localEulerAngles = new Vector3(Vector2.up==facing?180:0, 90f * facing.x, 0);
			dustEffect.GetComponent<Renderer>().sortingOrder = facing == -Vector2.right || facing == -Vector2.up ? 0 : 3;
		}

		private void ApplyEffectConfig(GameObject go, EffectConfig config){
			if(config != null){
				if(config.EffectColor != null){
					var emitter = go.GetComponent<ParticleSystem>();
					emitter.startColor = (Color)config.EffectColor;
					foreach(var psys in go.GetComponentsInChildren<ParticleSystem>()){
						psys.startColor = (Color)config.EffectColor;
					}
				}
		    }
		}

		/// <summary>
		/// Jitters the start sideways by 0.1–0.2 and parents above or behind the window with local
		/// layout kept. It then sets the icon and amount text and starts the flight to
		/// targetPosition.
		/// </summary>
		private void ShowResourceEffect(Vector3 screenPoint, int amount, Sprite icon, Vector3 targetPosition, bool aboveWindow = true)
        {
            if (ResourceGainEffect == null) return;

            float[] randomOffset = { Random.Range(-0.2f, -0.1f), Random.Range(0.1f, 0.2f) };
            screenPoint.x = screenPoint.x + randomOffset[Random.Range(0, 2)];
            
            var go = Instantiate(ResourceGainEffect) as GameObject;
            go.transform.SetParent(aboveWindow ? this.transform : EffectsBehindWindow, false);
            go.transform.localPosition = screenPoint;
            var resourceEffectModifier= go.GetComponent<Galsania.Assets.Quatatia.Modules.Effects.ResourceEffectModifier>();
            resourceEffectModifier.Modify(icon, amount.ToString());
			go.GetComponent<RandomMoveTo>().StartMove(targetPosition, true,null, true, true, 0.8f, 0.2f, 30f);
        }

		/// <summary>
		/// A cell, when present, wins and is converted to canvas coordinates; otherwise the
		/// message's screen-world position is used directly as the local start.
		/// </summary>
		private void ShowMoneyEffect(Cell position, Vector3 screenWorldPosition, int amount)
        {           
            Vector3 targetPosition = new Vector3();
            if (position != null)
            {
                targetPosition = CellToScreen(position);
            }
            else {
                targetPosition = screenWorldPosition;
            }
            
			ShowResourceEffect(targetPosition, amount, IconUtils.GetIcon("icon_currency_default"), MoneyTarget.position, true);
        }

		private void ShowXpEffect(Cell position, Vector3 screenWorldPosition, int amount)
        {   
            Vector3 targetPosition = new Vector3();
            if (position != null)
            {
                targetPosition = CellToScreen(position);
            }
            else
            {
                targetPosition = screenWorldPosition;
            }
			
			ShowResourceEffect(targetPosition, amount, IconUtils.GetIcon("icon_experience"), XpTarget.position, true);
        }

        private void ShowHappinessEffect(Cell position, Vector3 screenWorldPosition, int amount)
        {   
            Vector3 targetPosition = new Vector3();
            if (position != null)
            {
                targetPosition = CellToScreen(position);
            }
            else
            {
                targetPosition = screenWorldPosition;
            }
            
            ShowResourceEffect(targetPosition, amount, IconUtils.GetIcon("icon_happiness"), targetPosition, true);
        }

        private void ShowTimeEffect(Cell position, Vector3 screenWorldPosition, int amount)
        {   
            Vector3 targetPosition = new Vector3();
            if (position != null)
            {
                targetPosition = CellToScreen(position);
            }
            else
            {
                targetPosition = screenWorldPosition;
            }
            
            ShowResourceEffect(targetPosition, amount, IconUtils.GetIcon("icon_time"), targetPosition, true);
        }

        /// <summary>
        /// Centred on the footprint's bounds with grid Y mapped to negative Z; the scale is the
        /// bounds times 100 in X and Y with zero depth. The world position set after parenting
        /// overrides the local one.
        /// </summary>
        private void ShowPlacementDustEffect(CellSet cellSet)
        {
			if(DustPlacementEffect != null)
			{
	            var go =  Instantiate(DustPlacementEffect) as GameObject;
	            go.transform.SetParent(this.transform, false);
	            go.transform.position = new Vector3(cellSet.Bounds.X + (cellSet.Bounds.Width / 2), 0, -cellSet.Bounds.Y - (cellSet.Bounds.Height / 2));
	            go.transform.localScale = new Vector3(cellSet.Bounds.Width * 100, cellSet.Bounds.Height * 100, 0);
			}
        }

        private void ShowPinDestructionEffect(Cell position, bool aboveWindow = true)
        {
            if (PinDestructionEffect != null)
            {
				Vector3 screenPoint = CellToScreen(position);

				//using an offset to make it to fit the pin
				screenPoint = screenPoint + 
								new Vector3 (0f, 100f, 0f);

                var go = Instantiate(PinDestructionEffect) as GameObject;
                go.transform.SetParent(aboveWindow ? this.transform : EffectsBehindWindow, false);
                go.transform.localPosition = screenPoint;
            }
        }

        /// <summary>
        /// Placed by world position; the text is applied only if the prefab has a Text child.
        /// </summary>
        private void ShowScrollingTextEffect(Vector3 position, string targetText, bool aboveWindow = true)
        {
            if (ScrollingTextEffect != null)
            {
                var go = Instantiate(ScrollingTextEffect) as GameObject;
                go.transform.SetParent(aboveWindow ? this.transform : EffectsBehindWindow, false);
                go.transform.position = position;
                var text = go.GetComponentInChildren<Text>();
                if (text != null)
                {
                    text.text = targetText;
                }
            }
        }
        
		/////////////////////////
		///// Event Handling ////
		/////////////////////////

        void OnSettignsChanged(SettingsChangedMessage m)
        {
            // The message content is ignored; any settings change permanently lets override-gated
            // effects through.
            ShowEffectsOverride = true;
        }

		void OnShowPopup(ShowPopupMessage m){
		}

		/// <summary>
		/// Opening a popup does not hide effects. Closing one turns them on only when no loading
		/// screen is up, no window is open and the popup manager has nothing pending.
		/// </summary>
		void OnClosePopup(PopupClosedMessage m)
		{
			if(!_loadingScreenActive && !_windowOpen && !_popupManager.HasNext())
			{
				ShowEffects = true;
			}
		}
		
		/// <summary>
		/// A Show action hides effects and any other action shows them, unless a loading screen is
		/// up. The window flag is updated either way, so a Show during loading records the window
		/// without touching ShowEffects.
		/// </summary>
		void OnNavigate(Navigate nav){
			if(!_loadingScreenActive){
				ShowEffects = nav.Action == NavigateAction.Show? false : true;
			}
			_windowOpen = nav.Action == NavigateAction.Show? true:false;
		}

		/// <summary>
		/// Park initialization ends a loading state and turns effects on.
		/// </summary>
		void OnParkInitialized(ParkMessage m){
			ShowEffects = true;
			_loadingScreenActive = false;
		}
		
        bool _currentIsOwnPark = true;
		void OnParkSwitched(ParkSwitchedMessage m){
            _currentIsOwnPark = m.IsOwn;
		}

		/// <summary>
		/// Cloud and full loading screens behave alike: showing one hides effects and marks
		/// loading, and hiding it reverses both.
		/// </summary>
		void OnShowClouds(ShowCloudLoadingScreenMessage m){
			ShowEffects = false;
			_loadingScreenActive = true;
		}

		void OnHideClouds(HideCloudLoadingScreenMessage m){
			ShowEffects = true;
			_loadingScreenActive = false;
		}
		
		void OnShowLoadingScreen(ShowLoadingScreenMessage m){
			ShowEffects = false;
			_loadingScreenActive = true;
		}

		void OnHideLoadingScreen(HideLoadingScreenMessage m){
			ShowEffects = true;
			_loadingScreenActive = false;
		}

    }
}
