/*
 * Turns a UI button's interactable state on or off whenever a placement-button message arrives on
 * the message bus, matching the message's type flags against this button's own Type.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class ContextMenuButtonProvider : MonoBehaviour
{
	private Button _button;
	public PlacementButtonTypes Type;
	
	public void Awake()
	{
		_button = GetComponent<Button>();
		ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<SetPlacementButtonActiveMessage>(OnSetContextMenuButtonsActive);
	}
	
	private void OnSetContextMenuButtonsActive(SetPlacementButtonActiveMessage obj)
	{
		// The button is interactable if any bit of Type is also set in obj.Types; for example,
		// Type 4 against Types 6 (4|2) gives 4, so it is enabled.
		_button.interactable = !((obj.Types & Type) == 0);
	}
}
