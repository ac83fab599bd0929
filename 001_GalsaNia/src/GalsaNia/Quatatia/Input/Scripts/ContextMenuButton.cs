/*
 * One slot in a context menu: it holds a button config, shows or hides itself and its icon from
 * that config, and raises OnClicked when pressed while interactable.
 */
using GalsaNia.Assets.Quatatia.Input.Scripts;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class ContextMenuButton : MonoBehaviour
	{
		public delegate void ContextMenuButtonClicked(ContextMenuButton button);
		public event ContextMenuButtonClicked OnClicked;


		public Image Icon;
		public Button Button;
		public ContextMenuButtonConfig.ContextMenuButtonPosition Position;
		public string IconName;

		private ContextMenuButtonConfig _config;

		public ContextMenuButtonConfig Config
		{
			get { return _config; }
			// Moves the OnClicked subscription from the old config's ClickDelegate to the new one,
			// so at most one config handler is attached, then redraws.
			set
			{
				if (_config != null && _config.ClickDelegate != null)
				{
					OnClicked -= _config.ClickDelegate;
				}

				_config = value;

				if (_config != null && _config.ClickDelegate != null)
				{
					OnClicked += _config.ClickDelegate;
				}

				Refresh();
			}
		}

		public void Clicked()
		{
			// A click on a non-interactable button, or one with no subscribers, is ignored.
			if (Button.interactable && OnClicked != null)
			{
				OnClicked(this);
			}
		}

		private void ClickedWhileDisabled()
		{
		}

		
		public void Refresh()
		{
			// A slot with no config, or with a hidden config, is deactivated and nothing else is
			// updated.
			if (Config == null || Config.Hidden)
			{
				gameObject.SetActive(false);
				return;
			}


			gameObject.SetActive(true);

			if (Icon != null)
			{
				// IconName records the loaded sprite's name, or empty when the icon is missing or
				// fails to load.
				if (Config.Icon != null && Config.Icon.Length > 0)
				{
					Icon.gameObject.SetActive(true);
					Icon.sprite = IconUtils.GetIcon(Config.Icon);
					if (Icon.sprite != null)
					{
						IconName = Icon.sprite.name;
					}
					else
					{
						IconName = string.Empty;
					}
				}
				else
				{
					Icon.gameObject.SetActive(false);
					IconName = string.Empty;
				}
			}

			if (Button != null)
			{
				Button.interactable = Config.Enabled;
			}
		}
	}
}
