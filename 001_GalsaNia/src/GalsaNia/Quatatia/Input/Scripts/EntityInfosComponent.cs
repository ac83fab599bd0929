/*
 * Shows one waiting icon on the canvas, placed over the placement named in a waiting-for-server
 * message, and hides it when the server's confirmation message arrives.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class EntityInfosComponent : MonoBehaviour
	{
		/// <summary>
		/// Static, so all instances of this component share one icon; each waiting message
		/// re-targets it at the new placement.
		/// </summary>
		private static GameObject _waitingInstance;
		public GameObject WaitingIconPrefab;
		public RectTransform Canvas;
		
		private void Awake()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<WaitingForServerConfirmationMessage>(OnWaitingMessage);
			ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ServerConfirmationReceivedMessage>(OnRemoveWaiting);
		}

		private void OnWaitingMessage(WaitingForServerConfirmationMessage message)
		{
			if (_waitingInstance == null)
			{
				_waitingInstance = Instantiate(WaitingIconPrefab);
			}

			var waiting = _waitingInstance.GetComponent<EntityWaitingForServerConfirmation>();
			waiting.RootCanvasRect = Canvas;
			waiting.Placement = message.Placement;
			
			_waitingInstance.GetComponent<RectTransform>().SetParent(Canvas, false);
			_waitingInstance.SetActive(true);
		}

		private void OnRemoveWaiting(ServerConfirmationReceivedMessage msg)
		{
			if (_waitingInstance != null)
			{
				// Only deactivated, so the same instance is reused by the next waiting message.
				_waitingInstance.SetActive(false);
			}
		}
	}
}
