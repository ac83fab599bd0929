/*
 * Keeps at most one context menu open, driven by show, hide, refresh and application-deinit
 * messages from the bus. Show closes any open menu, finds the prefab whose name equals the
 * provider's context menu Name, instantiates it under this transform at the entity's cell, sets
 * its Entity, and calls Init with the buttons of every button provider on the entity. A tutorial
 * refresh message is published after each show, even when no prefab matched.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Modules.Tutorial.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class ContextMenuManager : MonoBehaviour
	{
		public List<GameObject> ContextMenuPrefabs;

	    private ILocalization _loca;
        private GameEntity _entity;
        private IMessageBus _bus;
        private IContextMenu _currentMenu;
		private IInputManager _input;

		private void Awake()
		{
			IServiceLocator services = ServiceLocator.Instance;
			_loca = services.GetService<ILocalization>();
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_input = ServiceLocator.Instance.GetService<IInputManager>();
			_bus.Subscribe<ShowContextMenuMessage>(OnShowContextMenu);
			_bus.Subscribe<HideContextMenuMessage>(OnHideContextMenu);
			_bus.Subscribe<RefreshContextMenuMessage>(OnRefreshContextMenu);
			_bus.Subscribe<DeInitializeApplicationMessage>(OnDeinit);
		}

		private void OnShowContextMenu(ShowContextMenuMessage msg)
		{
			Show(msg.Entity, msg.ContextMenuProvider);
		}

		private void OnHideContextMenu(HideContextMenuMessage msg)
		{
			Hide();
		}

		private void OnRefreshContextMenu(RefreshContextMenuMessage msg)
		{
			if (_currentMenu != null)
			{
				_currentMenu.Refresh();
			}
		}

		private void Show(GameEntity entity, IContextMenuProvider contextMenuProvider)
		{
            Hide();
            _entity = entity;

			// If no prefab matches, no menu is created but _entity still points at the new entity.
			var prefab = ContextMenuPrefabs.FirstOrDefault(each => each.name == contextMenuProvider.GetContextMenu().Name);
			if (prefab != null)
			{
				var contextMenu = Instantiate(prefab);

			    contextMenu.transform.SetParent(transform, false);
			    // Grid Y maps to negative world Z: cell (3, 5) places the menu at (3, 0, -5).
			    contextMenu.transform.position = new Vector3(entity.Spatial.Cell.X, 0, -entity.Spatial.Cell.Y);
			    _currentMenu = contextMenu.GetComponent<IContextMenu>();
				// Entity is set before Init because the menu's Refresh reads it.
				_currentMenu.Entity = _entity;
				var buttonProviders = _entity.GetModules<IContextMenuButtonProvider>();
			    _currentMenu.Init(buttonProviders.SelectMany(e => e.GetButtons()));
			}
            _bus.Publish(new RefreshTutorialProviderMessage(this, "initRefresh"));
		}

        /// <summary>
        /// With a type given, only a menu of exactly that type is closed; the calls here pass none,
        /// so any open menu closes.
        /// </summary>
        private void Hide(System.Type type = null)
		{
			if (_currentMenu != null)
			{
				if (type == null || _currentMenu.GetType() == type)
				{
					_entity = null;
					_currentMenu.HideAndDestroy();
					_currentMenu = null;
				}
			}
		}

		private void OnDeinit(DeInitializeApplicationMessage msg)
		{
			if (_currentMenu != null)
			{
				_currentMenu.HideAndDestroy();
				_currentMenu = null;
				_entity = null;
			}
		}
	}
}
