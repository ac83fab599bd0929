/*
 * Handles input while one entity is selected. Start shows that entity's context menu, taken from
 * the first IContextMenuProvider module unless that provider sets AvoidContextMenuWhenHandled, and
 * plays its wobble module if it has one. Commit and Cancel both hide the menu. Clicking a cell
 * returns to the input manager's default mode. Selecting another entity hides the menu and offers
 * the click to that entity's IEntityClickedModules, opening a new selection mode only if none
 * handled it. The input and instance managers are resolved once and cached in static fields shared
 * by all instances, while the message bus is looked up again on every access.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Simulation;
using System.Linq;

public class EntitySelectedInputMode : IInputMode
{
	private readonly GameEntity _entity;

	private static IInputManager _inputManager;

	private static IInstanceManager _instanceManager;

	public EntitySelectedInputMode(GameEntity entity)
	{
		_entity = entity;
	}

	public void Start()
	{
		IContextMenuProvider contextMenuProvider = _entity.GetModules<IContextMenuProvider>().FirstOrDefault();
		if (contextMenuProvider != null && !contextMenuProvider.AvoidContextMenuWhenHandled)
		{
			MessageBus.Publish(new ShowContextMenuMessage(this, _entity, contextMenuProvider));
		}
		GameEntityWobbleModule module = _entity.GetModule<GameEntityWobbleModule>();
		if (module != null)
		{
			module.Play();
		}
	}

	private static IMessageBus MessageBus
	{
		get
		{
			return ServiceLocator.Instance.GetService<IMessageBus>();
		}
	}

	public void Commit()
	{
		Cancel();
	}

	public void Cancel()
	{
		MessageBus.Publish(new HideContextMenuMessage(this, _entity));
	}

	public void SetCurrentCell(Cell cell)
	{
	}

	public void SetDown(bool down, Cell cell)
	{
	}

	public void OnClicked(Cell cell)
	{
		InputManager.StartInputMode(InputManager.DefaultInputMode);
	}

	public void OnEntitySelected(GameEntity entity)
	{
		Cancel();
		// A null entity only hides the menu and starts no new mode.
		bool handled = false;
		if (entity != null)
		{
			foreach (IEntityClickedModule module in entity.GetModules<IEntityClickedModule>())
			{
				// The |= operator does not short-circuit, so every clicked module runs even after
				// one reports it handled the click. The flag passed tells the modules whether the
				// current instance is the player's own.
				handled |= module.EntityClicked(InstanceManager.Current == InstanceManager.Own);
			}
			if (!handled)
			{
				InputManager.StartInputMode(new EntitySelectedInputMode(entity));
			}
		}
	}

	private static IInputManager InputManager
	{
		get
		{
			return _inputManager ?? (_inputManager = ServiceLocator.Instance.GetService<IInputManager>());
		}
	}

	private static IInstanceManager InstanceManager
	{
		get
		{
			return _instanceManager ?? (_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>());
		}
	}

	public void OnEntityHeldDown(GameEntity entity)
	{
	}

	public bool IsHotZone(Cell cell)
	{
		return false;
	}

	public bool ShouldScrollAtBorder
	{
		get
		{
			return false;
		}
	}
}
