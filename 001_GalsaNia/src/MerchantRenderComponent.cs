/*
 * Draws a merchant entity as a sprite and reports its one-cell screen bounds and render order.
 * Start links the component to its entity's MerchantEntityModule, hands that module the child
 * SetAnimator, and applies the module's color. Dirty and ChangeColor use the sprite renderer, so
 * they need Start to have run.
 */
using GalsaNia.Core.Game;
using Galsania.Quatatia.Modules.Merchant;
using UnityEngine;
using GalsaNia.Core.Game.Entities;

public class MerchantRenderComponent : MonoBehaviour, IVisualPart
{
	private VisualGameEntityBinding _entityBinding;
	private MerchantEntityModule _merchantModule;
	private SpriteRenderer _spriteRenderer;
	private Rectangle2D _bounds;

	private bool _waitingForDestructionCleanup;

	private bool _dirty;
	private int _lastBoundsUpdate;
	private Cell _lastCell = Cell.Empty;
	private int _sortValue = -1;

	public int SortValue
	{
		get { return _sortValue; }
		set { _sortValue = value; }
	}

	public int ZBias
	{
		get { return 0; }
		set { }
	}

	public bool Dirty
	{
		get { return _dirty; }
		// Setting true makes the animator refresh its bounds, resets the sort value to -1 and sets
		// _dirty back to false. After any set, Dirty reads false.
		set
		{
			_dirty = value;
			if (_dirty)
			{
				var ani = _spriteRenderer.gameObject.GetComponent<SetAnimator>();
				if(ani != null)
				{
					ani.ForceBoundsUpdate = true;
				}
				_dirty = false;
				_sortValue = -1;
			}
		}
	}

	public void Awake()
	{
		_bounds = new Rectangle2D(0,0,0,0);
	}

	public void Start()
	{
		_entityBinding = GetComponentInParent<VisualGameEntityBinding>();
		_merchantModule = _entityBinding.Entity.GetModule<MerchantEntityModule>();
		_merchantModule.SetAnimator = GetComponentInChildren<SetAnimator>();
		_spriteRenderer = GetComponentInChildren<SpriteRenderer>();

		ChangeColor(_merchantModule.Color);
	}

	public void ChangeColor(Color color)
	{
		_spriteRenderer.color = color;
	}

	public Rectangle2D Bounds
	{
		get
		{
			// Bounds are recomputed at most once per frame and are frozen once OnDestroy has run.
			// For example, position x=3.5, z=-2.5 gives X=round(3.0)=3 and Y=round(3.0)=3.
			// Math.Round rounds halves to even, so x=3.0 gives round(2.5)=2.
			if (_lastBoundsUpdate != Time.frameCount && !_waitingForDestructionCleanup)
			{
				_bounds.X = (int)System.Math.Round(transform.position.x - 0.5f);
				_bounds.Y = (int)System.Math.Round(-transform.position.z + 0.5f);
				_bounds.Width = 1;
				_bounds.Height = 1;

				_lastBoundsUpdate = Time.frameCount;
			}
			return _bounds;
		}
	}

	public void SetGlobalRenderOrder(int order)
	{
		if (_spriteRenderer != null)
		{
			_spriteRenderer.sortingOrder = order;
		}
	}

	/// <summary>
	/// This stops Bounds from reading the transform during teardown, so callers keep getting the
	/// last computed rectangle.
	/// </summary>
	public void OnDestroy()
	{
		_waitingForDestructionCleanup = true;
	}

}
