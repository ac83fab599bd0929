/*
 * Mirrors the button's interactable state into two icons every frame, showing the active icon when
 * interactable and the inactive one otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class PlacementButton : MonoBehaviour
	{
		public Button Button;
		public Image IconActive;
		public Image IconInactive;
		
		public bool isEnabled
		{
			get { return Button.interactable; }
			set { Button.interactable = value; }
		}

		private void Update()
		{
			// Forcing both Image components on leaves visibility to the GameObject active state
			// set below.
			IconActive.enabled = true;
			IconInactive.enabled = true;
			IconActive.gameObject.SetActive(Button.interactable);
			IconInactive.gameObject.SetActive(!Button.interactable);
		}
	}
}
