/*
 * Shows one loading indicator on the canvas while a drag placement loads, creating it on the start
 * message and destroying it on the end message.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Input.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class DragPlacementLoadInfoProvider : MonoBehaviour
	{
		/// <summary>
		/// Static, so every provider shares one indicator; a second start message before an end
		/// reuses and rewires the existing one.
		/// </summary>
		private static GameObject _loadingInstance;
		public GameObject DragPlacementLoadPrefab;
		public RectTransform Canvas;
		
		private void Awake()
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<DragPlacementLoadStartedMessage>(OnLoadStarted);
			ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<DragPlacementLoadEndedMessage>(OnLoadEnded);
		}

		private void OnLoadStarted(DragPlacementLoadStartedMessage message)
		{
			if (_loadingInstance == null)
			{
				_loadingInstance = Instantiate(DragPlacementLoadPrefab);
			}

			var loading = _loadingInstance.GetComponent<DragPlacementLoadInfo>();
			loading.RootCanvasRect = Canvas;
			// Placement and ParkInput must be set before the indicator's first Update, which reads
			// both.
			loading.Placement = message.Placement;
			loading.ParkInput = message.ParkInput;
			
			_loadingInstance.GetComponent<RectTransform>().SetParent(Canvas, false);
			_loadingInstance.SetActive(true);
		}

		private void OnLoadEnded(DragPlacementLoadEndedMessage message)
		{
			if (_loadingInstance != null)
			{
				// Destroyed rather than hidden, so the next start builds a new instance whose fill
				// begins again at zero.
				Destroy(_loadingInstance);
				_loadingInstance = null;
			}
		}
	}
}
