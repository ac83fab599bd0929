/*
 * Shows one avatar slot. Setting AvatarId switches between an active view with that avatar's icon
 * and an empty placeholder view. SettingsWindow's swipe-list provider assigns ids to these slots
 * and reads and sets their Selector toggles.
 */
using GalsaNia.Quatatia.Helper;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Settings.Scripts
{
	public class AvatarViewModel : ViewModelBehavior
	{
		public GameObject StateActive;
		public GameObject StateEmpty;
		public Image Image;
		public Toggle Selector;

		private int? _currentId = null;
		public int? AvatarId
		{
			get
			{
				return _currentId;
			}
			set
			{
				// Every assignment redraws, so assigning null shows the empty state at once.
				_currentId = value;
				Refresh();
			}
		}

        public void Awake()
        {
			Refresh();
        }

        protected virtual void Refresh()
		{
			if (!AvatarId.HasValue)
			{
				if (StateActive != null)
				{
					StateActive.SetActive(false);
				}

				if (StateEmpty != null)
				{
					StateEmpty.SetActive(true);
				}

				return;
			}

			if (StateEmpty != null)
			{
				StateEmpty.SetActive(false);
			}

			if (StateActive != null)
			{
				StateActive.SetActive(true);
			}

			if (AvatarId.HasValue)
			{
				// Image has no null check, unlike the two state objects, so it must be assigned in
				// any slot that gets an id.
				Image.sprite = IconUtils.GetAvatarIcon(AvatarId.Value);
			}
		}
	}
}
