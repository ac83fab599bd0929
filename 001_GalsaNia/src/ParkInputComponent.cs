/*
 * Turns Unity pointer events on the park view into camera panning and input-manager calls. Awake
 * registers the component as the default input mode and world view and subscribes to focus,
 * tutorial and interaction-filter messages. Clicks are raycast and routed to a pin, an entity, or
 * a synthesized down/current/up/click sequence on a cell. Drags either pan the camera or feed the
 * active mode's cell updates. Each frame Update applies drag, inertia and border scroll to the
 * camera, pulls it back inside the park bounds, and times the hold that starts drag placement.
 * Screen points are projected onto the y = 0 plane, where cell X = floor(x) and cell Y =
 * floor(-z).
 */
using GalsaNia.Core.DataBinding;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.ValueObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParkInputComponent : MonoBehaviour, IInputMode, IWorldPositionProvider, IDragHandler, IBeginDragHandler, IEndDragHandler, IViewModel, IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Keeps a camera pan going after release by averaging recent drag velocities and damping them
	/// every frame.
	/// </summary>
	private class InertiaScrolling
	{
		private readonly float _dragNormPerSecond;

		private readonly float _dtMax;

		private readonly float _minSqrMagnitude;

		/// <summary>
		/// The timestamps and velocities are queued in parallel and always enqueued and dequeued
		/// together, so their counts stay equal.
		/// </summary>
		private readonly Queue<double> _ts;

		private readonly Queue<Vector3> _dragsTimeNormalized;

		private Vector3 _dragNow;

		private Vector3 _floatNowTimeNormalized;

		private double _tAbsulute;

		private bool _dragging;

		private float _dt;

		public InertiaScrolling(float dragNormPerSecond, float dtMax, float minMagnitude)
		{
			_ts = new Queue<double>();
			_dragsTimeNormalized = new Queue<Vector3>();
			_dragNormPerSecond = dragNormPerSecond;
			_dtMax = dtMax;
			_minSqrMagnitude = minMagnitude * minMagnitude;
		}

		/// <summary>
		/// The order of steps matters. The frame's drag is recorded, stale samples are dropped, and
		/// inertia is seeded on the frame dragging ends. Damping runs only when the previous frame
		/// was not dragging, so the seeded velocity is not damped on its first frame.
		/// </summary>
		public void Update(bool dragging, Vector3 drag, float dTime)
		{
			_dt = dTime;
			_tAbsulute += dTime;
			if (dragging)
			{
				Enqueue(drag, dTime);
			}
			ClearOldDrags();
			if (_dragging && !dragging)
			{
				InitializeFloatingData();
			}
			if (!_dragging)
			{
				ApplyDrag(dTime);
			}
			_dragging = dragging;
			_dragNow = drag;
		}

		private void ApplyDrag(float dTime)
		{
			// This is per-frame exponential decay. With a rate of 3 and dt = 1/60, the velocity is
			// scaled by 0.95 each frame.
			_floatNowTimeNormalized *= 1f - dTime * _dragNormPerSecond;
		}

		/// <summary>
		/// Averages whatever samples survived the window; with none left, the inertia velocity
		/// stays zero.
		/// </summary>
		private void InitializeFloatingData()
		{
			_floatNowTimeNormalized = Vector3.zero;
			int count = _ts.Count;
			while (_ts.Count > 0)
			{
				Vector3 dragTimeNormalized = _dragsTimeNormalized.Dequeue();
				_ts.Dequeue();
				_floatNowTimeNormalized += dragTimeNormalized / count;
			}
		}

		private void Enqueue(Vector3 drag, float dTime)
		{
			_ts.Enqueue(_tAbsulute);
			// Stores the drag as a velocity (units per second), so frames of different lengths
			// weigh the same in the average.
			_dragsTimeNormalized.Enqueue(drag / dTime);
		}

		/// <summary>
		/// While dragging, this returns the raw frame delta. Afterwards it turns the inertia
		/// velocity back into a displacement using the last frame's dt, and returns zero below the
		/// minimum magnitude.
		/// </summary>
		public Vector3 GetDrag()
		{
			if (_dragging)
			{
				return _dragNow;
			}
			Vector3 vector = _floatNowTimeNormalized * _dt;
			if (!(vector.sqrMagnitude >= _minSqrMagnitude))
			{
				return Vector3.zero;
			}
			return vector;
		}

		private void ClearOldDrags()
		{
			// Keeps only samples from the last _dtMax seconds, which is 0.25 s here, so only the
			// motion just before release carries on.
			while (_ts.Count > 0 && _ts.Peek() < _tAbsulute - _dtMax)
			{
				_ts.Dequeue();
				_dragsTimeNormalized.Dequeue();
			}
		}

		public void Reset()
		{
			_floatNowTimeNormalized = Vector3.zero;
		}
	}

	private const float ScrollLimitMod = 7f;

	private const int EntranceScrollLimitMod = 1;

	/// <summary>
	/// A negative value lets the view centre go up to 6 cells past the park's left, right and
	/// near-Y edges. At the far Y edge, the +1 stops it 1 cell inside the park.
	/// </summary>
	private const int BorderScrollLimitMod = -6;

	private const float MaxBorderScrollCellsPerSecond = 30f;

	private const float MinBorderScrollDistanceFromCenter = 0.4f;

	/// <summary>
	/// With C = -120 and M = 300, the speed max(0, C + M·|offset|) is zero up to an offset of 0.4
	/// from the viewport centre and reaches 30 at the edge (0.5). This matches the two constants
	/// above.
	/// </summary>
	private const float MBorderScroll = 300.00003f;

	private const float CBorderScroll = -120.000015f;

	public static ParkInputComponent Instance;

	public Camera MainCamera;

	public float camSpeed;

	public Text DebugOutput;

	public Text LastClicks;

	public SpriteRaycaster SpriteRaycaster;

	private Vector3 _dragStartWorld;

	private InertiaScrolling _inertiaScrolling = new InertiaScrolling(3f, 0.25f, 0f);

	private bool _scrolling;

	private IInputManager _inputManager;

	private bool _canScroll;

	private IMessageBus _bus;

	private IInstanceManager _instanceManager;

	private Vector3 _currentWorldPos;

	private Vector3 _currentDrag;

	private Ray _currentRay;

	private Vector3 _borderScroll;

	private uint _allowedInput = 7u;

	private List<string> _clicks = new List<string>();

	public int maxClicks = 20;

	/// <summary>
	/// Holds game_object_type values; when it is empty, every entity may be clicked.
	/// </summary>
	private HashSet<string> _interactableEntities;

	private ITutorialManager _tutorialManager;

	private bool _smoothMoveCamera;

	private Vector3 targetCameraPosition;

	private float _transitionDuration = 2.5f;

	private float _dragPlacementActivationTimer;

	private float _coroutineDelayTimer;

	private bool _heldDown;

	private bool _activateDragPlacementLoad;

	private bool _locked;

	private static readonly float HalfSqrt2 = (float)(0.5 * Math.Sqrt(2.0));

	public float DragPlacementLoadDuration { get; set; }

	public bool Locked
	{
		get
		{
			return _locked;
		}
		set
		{
			_locked = value;
		}
	}

	/// <summary>
	/// _canScroll is true only between this mode's Start and its Cancel or Commit. So it tells
	/// whether this component is the active input mode.
	/// </summary>
	void IInputMode.Cancel()
	{
		_canScroll = false;
	}

	void IInputMode.Commit()
	{
		_canScroll = false;
	}

	void IInputMode.SetCurrentCell(Cell cell)
	{
	}

	void IInputMode.SetDown(bool down, Cell cell)
	{
	}

	void IInputMode.OnClicked(Cell cell)
	{
	}

	void IInputMode.OnEntitySelected(GameEntity entity)
	{
		bool handled = false;
		if (entity == null)
		{
			return;
		}
		foreach (IEntityClickedModule module in entity.GetModules<IEntityClickedModule>())
		{
			handled |= module.EntityClicked(_instanceManager.Current == _instanceManager.Own);
		}
		// The selection mode opens only when this component is the active mode and no clicked
		// module handled the entity.
		if (_canScroll && !handled)
		{
			_inputManager.StartInputMode(new EntitySelectedInputMode(entity));
		}
	}

	bool IInputMode.IsHotZone(Cell cell)
	{
		return true;
	}

	void IInputMode.Start()
	{
		_canScroll = true;
	}

	private void Awake()
	{
		Instance = this;
		_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
		_inputManager = ServiceLocator.Instance.GetService<IInputManager>();
		_tutorialManager = ServiceLocator.Instance.GetService<ITutorialManager>();
		if (_inputManager != null)
		{
			_inputManager.DefaultInputMode = this;
			_inputManager.StopInputMode(InputModeStop.None);
			_inputManager.WorldView = this;
		}
		_bus = ServiceLocator.Instance.GetService<IMessageBus>();
		_bus.Subscribe<FocusMessage>(OnFocus);
		_bus.Subscribe<FocusTransformMessage>(OnFocusTransform);
		_bus.Subscribe<SmoothFocusMessage>(OnSmoothFocus);
		_interactableEntities = new HashSet<string>();
		_bus.Subscribe<SetInteractableEntitiesMessage>(OnSetInteractableEntities);
		_bus.Subscribe<ClearInteractableEntitiesMessage>(OnClearInteractableEntities);
		_bus.Subscribe<SetAllowedInputMessage>(OnSetAllowedInput);
		_bus.Subscribe<TutorialsInitializedMessage>(OnTutorialsInitialized);
		_bus.Subscribe<TutorialFinishedMessage>(OnTutorialFinished);
		// Scales the drag threshold with screen density. For example, 300 dpi gives 24 pixels.
		EventSystem.current.pixelDragThreshold = Mathf.RoundToInt(Screen.dpi / 100f * 8f);
		_dragPlacementActivationTimer = 0f;
		_heldDown = false;
		DragPlacementLoadDuration = 0.4f;
	}

	/// <summary>
	/// Entities without a ParkObjectDataProvider are never filtered out.
	/// </summary>
	private bool MayInteractWithEntity(GameEntity entity)
	{
		if (_interactableEntities.Count > 0 && entity.HasModule<ParkObjectDataProvider>() && !_interactableEntities.Contains(entity.GetModule<ParkObjectDataProvider>().Template.game_object_type))
		{
			return false;
		}
		return true;
	}

	private void OnTutorialsInitialized(TutorialsInitializedMessage msg)
	{
		SetTutorialCameraLock();
	}

	private void OnTutorialFinished(TutorialFinishedMessage msg)
	{
		SetTutorialCameraLock();
	}

	private void OnSetInteractableEntities(SetInteractableEntitiesMessage msg)
	{
		_interactableEntities.Add(msg.Identifier);
	}

	private void OnClearInteractableEntities(ClearInteractableEntitiesMessage msg)
	{
		_interactableEntities.Clear();
	}

	private void OnSetAllowedInput(SetAllowedInputMessage msg)
	{
		_allowedInput = (uint)msg.Allowed;
	}

	private void OnFocusTransform(FocusTransformMessage obj)
	{
		FocusWorldPosition(obj.Target);
	}

	private void FocusWorldPosition(Vector3 position)
	{
		Vector3 currentWorldViewPosition = GetCurrentWorldViewPosition();
		// Moves the camera by the difference between the target and the ground point at the
		// viewport centre, keeping height. Inertia is reset so leftover momentum does not carry
		// the camera off the new focus.
		MainCamera.transform.localPosition = new Vector3(MainCamera.transform.localPosition.x + position.x - currentWorldViewPosition.x, MainCamera.transform.localPosition.y, MainCamera.transform.localPosition.z + position.z - currentWorldViewPosition.z);
		_inertiaScrolling.Reset();
	}

	private void OnFocus(FocusMessage obj)
	{
		Cell currentViewedCell = GetCurrentViewedCell();
		// The Z change uses current minus target because cell Y grows as world z falls.
		MainCamera.transform.position = new Vector3(MainCamera.transform.position.x + (float)obj.Cell.X - (float)currentViewedCell.X, MainCamera.transform.position.y, MainCamera.transform.position.z + (float)currentViewedCell.Y - (float)obj.Cell.Y);
		_inertiaScrolling.Reset();
	}

	private void OnSmoothFocus(SmoothFocusMessage obj)
	{
		Cell currentViewedCell = GetCurrentViewedCell();
		Debug.Log("[move] from " + currentViewedCell.X + "|" + currentViewedCell.Y + "   to: " + obj.Cell.X + "|" + obj.Cell.Y);
		targetCameraPosition = new Vector3(MainCamera.transform.position.x + (float)obj.Cell.X - (float)currentViewedCell.X, MainCamera.transform.position.y, MainCamera.transform.position.z + (float)currentViewedCell.Y - (float)obj.Cell.Y);
		_smoothMoveCamera = true;
		StartCoroutine(Transition());
	}

	/// <summary>
	/// A click is ignored while panning, while server confirmations are pending, or while Locked.
	/// After the raycast, a pin under the pointer takes priority over an entity.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (_scrolling)
		{
			return;
		}
		if (MoveEntityInputMode.OpenServerConfirmations > 0)
		{
			return;
		}
		if (Locked)
		{
			return;
		}
		SpriteRaycaster.Raycast(eventData);
		if (!(eventData.pointerEnter == null) && !eventData.dragging)
		{
			VisualEntityPinComponent pin = eventData.pointerEnter.GetComponentInParent<VisualEntityPinComponent>();
			if (pin != null)
			{
				pin.OnPointerClick();
				return;
			}
			Cell currentCell = GetCurrentCell();
			GameObject gameObject = eventData.pointerEnter;
			VisualGameEntityBinding entityBinding = gameObject.GetComponentInParent<VisualGameEntityBinding>();
			if (entityBinding != null)
			{
				if (!MayInteractWithEntity(entityBinding.Entity))
				{
					return;
				}
				_inputManager.InjectEntitySelected(entityBinding.Entity);
				Cell currentViewedCell = GetCurrentViewedCell();
				// After selecting, the camera tweens so that the entity's cell sits at the
				// viewport centre.
				targetCameraPosition = new Vector3(MainCamera.transform.position.x + (float)entityBinding.Entity.Spatial.Cell.X - (float)currentViewedCell.X, MainCamera.transform.position.y, MainCamera.transform.position.z + (float)currentViewedCell.Y - (float)entityBinding.Entity.Spatial.Cell.Y);
				StartCoroutine(Transition());
			}
			else
			{
				if (eventData.pointerEnter.GetComponent<MoveArrow>() != null)
				{
					_bus.Publish(new MoveArrowClickedMessage(this, eventData.pointerEnter.GetComponent<MoveArrow>().Direction));
				}
				// An empty-ground click first clears any selection, then replays a full down,
				// current, up and click sequence on the cell for the active mode.
				_inputManager.InjectEntitySelected(null);
				_inputManager.InjectDown(currentCell);
				_inputManager.InjectCurrentCell(currentCell);
				_inputManager.InjectUp(currentCell);
				_inputManager.InjectClicked(currentCell);
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (_scrolling)
		{
			return;
		}
		if (MoveEntityInputMode.OpenServerConfirmations > 0)
		{
			return;
		}
		SpriteRaycaster.Raycast(eventData);
		if (!(eventData.pointerEnter == null) && !eventData.dragging)
		{
			GameObject gameObject = eventData.pointerEnter;
			VisualGameEntityBinding entityBinding = gameObject.GetComponentInParent<VisualGameEntityBinding>();
			if (!(entityBinding == null))
			{
				GameEntity entity = entityBinding.Entity;
				// The hold-to-drag timer is armed only in plant placement mode, only before a drag
				// placement has started, and only when the pressed entity is the one being placed
				// and can be placed.
				if (_inputManager.GetCurrentInputMode() is PlantPlacementInputMode && (_inputManager.GetCurrentInputMode() as PlantPlacementInputMode).DragPlacementStart == null && (_inputManager.GetCurrentInputMode() as PlantPlacementInputMode).Entity == entity && (_inputManager.GetCurrentInputMode() as PlantPlacementInputMode).CanPlace)
				{
					_heldDown = true;
					_activateDragPlacementLoad = false;
					StartCoroutine(DelayedActivation());
				}
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_heldDown = false;
		// Always publishes on release, even when no hold was armed; the mode argument may be null.
		_bus.Publish(new DragPlacementLoadEndedMessage(this, _inputManager.GetCurrentInputMode() as PlantPlacementInputMode));
	}

	public void RestartActivation()
	{
		if (_heldDown)
		{
			if (_activateDragPlacementLoad)
			{
				StopCoroutine(DelayedActivation());
				_activateDragPlacementLoad = false;
				_dragPlacementActivationTimer = 0f;
				StartCoroutine(DelayedActivation());
			}
			else
			{
				_coroutineDelayTimer = 0f;
			}
		}
	}

	private IEnumerator DelayedActivation()
	{
		yield return 0;
	}

	/// <summary>
	/// Leaves the camera locked until the tutorial with this identifier is finished.
	/// </summary>
	private void SetTutorialCameraLock()
	{
		Locked = !_tutorialManager.IsTutorialFinished("tutorial_004");
	}

	private void WriteWorldPosToInputManager()
	{
		_inputManager.HandledTouchX = _currentWorldPos.x;
		// The Y value is negated to match the cell convention, where Y = floor(-z).
		_inputManager.HandledTouchY = 0f - _currentWorldPos.z;
	}

	/// <summary>
	/// If the active mode handles the cell, it gets the down and current-cell events. It keeps the
	/// drag to itself unless this component is the active mode, which allows panning. Otherwise a
	/// pan begins, and swipe handling elsewhere is told to block.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (Locked)
		{
			return;
		}
		Cell currentCell = GetCurrentCell();
		bool handles = _inputManager.Handles(currentCell);
		if (handles)
		{
			_inputManager.InjectDown(currentCell);
			_inputManager.InjectCurrentCell(currentCell);
			WriteWorldPosToInputManager();
			if (!_canScroll)
			{
				return;
			}
		}
		_scrolling = true;
		_bus.Publish(new SwipeControlMessage(this, "block"));
		SnapshotPosition();
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (Locked)
		{
			return;
		}
		GetCurrentWorldPos();
		if (_scrolling)
		{
			// Delta from the ground point grabbed at drag start. Update moves the camera back by
			// it, which puts that ground point under the pointer again.
			Vector3 currentDrag = _currentWorldPos - _dragStartWorld;
			_currentDrag = currentDrag;
			_borderScroll = Vector3.zero;
			return;
		}
		Cell currentCell = GetCurrentCell();
		_inputManager.InjectCurrentCell(currentCell);
		WriteWorldPosToInputManager();
		Vector3 viewportPoint = MainCamera.ScreenToViewportPoint(Input.mousePosition);
		// When another mode owns the drag, the camera scrolls only if that mode asks for border
		// scrolling.
		if (!_inputManager.SchouldScrollAtBorder)
		{
			_borderScroll = Vector3.zero;
		}
		else
		{
			_borderScroll = GetBorderScroll(viewportPoint);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// Locked drags end without sending "release" or clearing _scrolling.
		if (!Locked)
		{
			if (_inputManager.Handles(GetCurrentCell()))
			{
				_inputManager.InjectUp(GetCurrentCell());
			}
			_scrolling = false;
			_bus.Publish(new SwipeControlMessage(this, "release"));
			_borderScroll = Vector3.zero;
		}
	}

	/// <summary>
	/// Tweens the camera to targetCameraPosition with SmoothStep, which clamps t to 0–1. At 1.5 per
	/// second the tween lasts about 0.67 s. Input stays locked during the tween, and the tutorial
	/// lock is restored at the end.
	/// </summary>
	private IEnumerator Transition()
	{
		float t = 0f;
		Vector3 startingPos = MainCamera.transform.position;
		Locked = true;
		while (t < 1f)
		{
			t += Time.deltaTime * 1.5f;
			MainCamera.transform.position = new Vector3(Mathf.SmoothStep(startingPos.x, targetCameraPosition.x, t), Mathf.SmoothStep(startingPos.y, targetCameraPosition.y, t), Mathf.SmoothStep(startingPos.z, targetCameraPosition.z, t));
			yield return 0;
		}
		SetTutorialCameraLock();
	}

	private Vector3 GetBorderScroll(Vector3 viewportPoint)
	{
		Vector3 vector = new Vector3(viewportPoint.x - 0.5f, viewportPoint.y - 0.5f, 0f);
		// Example: a pointer at the right edge gives an offset of 0.5, so x = -30. Update
		// subtracts this, moving the camera +x at 30 units per second. A pointer at the top gives
		// z = -30, so the camera moves +z.
		double x = (0f - Math.Sign(vector.x)) * Math.Max(0f, CBorderScroll + Math.Abs(vector.x) * MBorderScroll);
		double y = Math.Sign(vector.y) * Math.Max(0f, CBorderScroll + Math.Abs(vector.y) * MBorderScroll);
		double z = 0.0 - y;
		return new Vector3((float)x, 0f, (float)z);
	}

	public void ForceCurrentCellUpdate()
	{
		Cell currentCell = GetCurrentCell();
		if (_inputManager.Handles(currentCell))
		{
			_inputManager.InjectCurrentCell(currentCell);
		}
	}

	private void SnapshotPosition()
	{
		GetCurrentWorldPos();
		_dragStartWorld = _currentWorldPos;
	}

	private Cell GetCurrentViewedCell()
	{
		Vector3 currentWorldViewPosition = GetCurrentWorldViewPosition();
		return Cell.GetCell((int)Mathf.Floor(currentWorldViewPosition.x), (int)Mathf.Floor(0f - currentWorldViewPosition.z));
	}

	private Cell GetCurrentCell()
	{
		GetCurrentWorldPos();
		return Cell.GetCell((int)Mathf.Floor(_currentWorldPos.x), (int)Mathf.Floor(0f - _currentWorldPos.z));
	}

	private void GetCurrentWorldPos()
	{
		_currentRay = MainCamera.ScreenPointToRay(Input.mousePosition);
		// Intersects the pointer ray with the ground plane y = 0; d is the distance along the ray.
		// For example, world (3.7, 0, -2.2) maps to cell (3, 2).
		float d = (0f - _currentRay.origin.y) / _currentRay.direction.y;
		_currentWorldPos = _currentRay.GetPoint(d);
	}

	public Cell GetCurrentWorldViewCell()
	{
		Vector3 currentWorldViewPosition = GetCurrentWorldViewPosition();
		return Cell.GetCell((int)currentWorldViewPosition.x, (int)(0f - currentWorldViewPosition.z));
	}

	private Vector3 GetCurrentWorldViewPosition()
	{
		Ray ray = MainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
		float d = (0f - ray.origin.y) / ray.direction.y;
		return ray.GetPoint(d);
	}

	public void OnEntityHeldDown(GameEntity entity)
	{
	}

	public bool ShouldScrollAtBorder
	{
		get
		{
			return false;
		}
	}

	public void Update()
	{
		// Inertia reads _currentDrag before it is zeroed below. So a pan moves the camera only on
		// frames where OnDrag produced a delta.
		_inertiaScrolling.Update(_scrolling, _currentDrag, Time.deltaTime);
		Vector3 b = _borderScroll * Time.deltaTime;
		Vector3 vector = _inertiaScrolling.GetDrag() + b;
		MainCamera.transform.position -= vector;
		LimitScrolling();
		_currentDrag = Vector3.zero;
		// When the held time exceeds DragPlacementLoadDuration (0.4 s by default), drag placement
		// starts on the current plant placement mode and the hold is cleared.
		if (_heldDown && _activateDragPlacementLoad)
		{
			_dragPlacementActivationTimer += Time.deltaTime;
			if (_dragPlacementActivationTimer > DragPlacementLoadDuration)
			{
				(_inputManager.GetCurrentInputMode() as PlantPlacementInputMode).StartDragPlacement();
				_heldDown = false;
				_activateDragPlacementLoad = false;
				_bus.Publish(new DragPlacementLoadEndedMessage(this, _inputManager.GetCurrentInputMode() as PlantPlacementInputMode));
			}
		}
	}

	/// <summary>
	/// Skipped while panning, so the user can drag past the limits. After release, the camera
	/// springs back in proportion to the overshoot.
	/// </summary>
	private void LimitScrolling()
	{
		if (_scrolling)
		{
			return;
		}
		Vector3 currentWorldViewPosition = GetCurrentWorldViewPosition();
		float viewX = currentWorldViewPosition.x;
		float viewY = 0f - currentWorldViewPosition.z;
		VOPark parkData = _instanceManager.Current.ParkManager.ParkData;
		if (parkData == null)
		{
			return;
		}
		// A negative overshoot means past the low edge; only if that is zero is the high edge
		// checked. Example: with cell_x = 0 and viewX = -8, overshootX is -2.
		float overshootX = Mathf.Min(0f, viewX - BorderScrollLimitMod - parkData.cell_x);
		if (Math.Abs(overshootX) <= float.Epsilon)
		{
			overshootX = Mathf.Max(0f, viewX + BorderScrollLimitMod - (parkData.cell_x + parkData.cell_width));
		}
		float overshootY = Mathf.Min(0f, viewY - BorderScrollLimitMod - parkData.cell_y);
		if (Math.Abs(overshootY) <= float.Epsilon)
		{
			overshootY = Mathf.Max(0f, viewY + EntranceScrollLimitMod - (parkData.cell_y + parkData.cell_height));
		}
		if (!(Math.Abs(overshootX) <= float.Epsilon) || !(Math.Abs(overshootY) <= float.Epsilon))
		{
			Vector3 vector = new Vector3(overshootX, 0f, 0f - overshootY);
			// Continuing the example, overshootX = -2 moves the camera +x at 2·7 = 14 units per
			// second until the overshoot reaches zero.
			MainCamera.transform.position += -vector * Time.deltaTime * ScrollLimitMod;
		}
	}
}
