/*
 * Draws a rectangular frame of prefab copies around the current park's cell grid. Awake subscribes
 * to three park messages on the bus, and each one calls the parameterless Refresh. That method
 * reads the own or the friend park's size from the instance manager and passes it to
 * Refresh(height, width), which rebuilds the frame only when the size has changed. The four side
 * lists own the spawned objects so that Clear can destroy them before a rebuild, and OnDestroy
 * disposes the subscription tokens.
 */
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park.Messages;

namespace Galsania.Quatatia.Modules.Border
{
	public class BorderRenderComponent : MonoBehaviour 
	{
		/// <summary>
		/// Distance in cells between neighbouring border pieces; both placement loops advance by
		/// this value.
		/// </summary>
		private const int _stepsize = 2;
		private IMessageBus _bus;
		private readonly List<MessageSubscriptionToken> _tokens = new List<MessageSubscriptionToken>();
		public GameObject BorderPrefab;

		private bool _showsOwn;

		/// <summary>
		/// Both start negative, so the first Refresh with a real park size never matches them and
		/// always builds the frame.
		/// </summary>
		private int _currentWidth = -_stepsize - 1;
		private int _currentHeight = -1;
		private List<GameObject> left = new List<GameObject>();
		private List<GameObject> right = new List<GameObject>();
		private List<GameObject> top = new List<GameObject>();
		private List<GameObject> bottom = new List<GameObject>();

		public void Awake()
		{
			_bus = ServiceLocator.Instance.GetService<IMessageBus>();
			_tokens.Add(_bus.Subscribe<ParkResizeMessage>(OnParkResized));
			_tokens.Add(_bus.Subscribe<ParkMessage>(OnParkReceived));
			_tokens.Add(_bus.Subscribe<ParkSwitchedMessage>(OnParkSwitched));
		}

		public void OnDestroy()
		{
			// Disposing each token ends its subscription, so park messages stop reaching Refresh
			// once this object is destroyed.
			_tokens.ForEach(token => token.Dispose());
			_tokens.Clear();
		}

		void Clear()
		{
			List<List<GameObject>> allLists = new List<List<GameObject>>() { left, right, top, bottom };
			foreach (List<GameObject> list in allLists)
			{
				foreach (GameObject go in list)
				{
					Destroy(go);
				}
				list.Clear();
			}
		}

		private void Refresh(int newHeight, int newWidth)
		{
			// Repeated park messages with an unchanged size return here without destroying and
			// respawning the prefabs.
			if (newHeight == _currentHeight && newWidth == _currentWidth) { return; }

			Clear();

			// Example with width 4 and height 4: rightSide is 5 and bottomSide is -5, so with the
			// +1 x offset in CreateBorderPart the two columns sit at x 0 and x 6.
			int rightSide = newWidth + _stepsize - 1;
			int bottomSide = -(newHeight + _stepsize - 1);

			// i runs -1, 1, 3 and so on while it stays below height + 2; for height 4 that places
			// column pieces at y 1, -1, -3 and -5, which reaches both the top row and bottomSide.
			for (var i = -1; i < newHeight + _stepsize; i += _stepsize)
			{
				CreateBorderPart(-1, -i, left);
				CreateBorderPart(rightSide, -i, right);
			}

			// For width 4, i takes the values 1 and 3, giving x 2 and x 4 after the offset, so the
			// rows fill the gap between the columns at x 0 and x 6.
			for (var i = 1; i < newWidth; i += _stepsize)
			{
				CreateBorderPart(i, 1, top);
				CreateBorderPart(i, bottomSide, bottom);
			}

			_currentHeight = newHeight;
			_currentWidth = newWidth;
		}

		private void Refresh()
		{
			IParkManager parkManager;
			IInstanceManager instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

			if (_showsOwn != instanceManager.IsOwn)
			{
				_showsOwn = instanceManager.IsOwn;
			}

			// Chooses which park's size to draw: the own park when the instance manager reports
			// IsOwn, otherwise the friend's park.
			if (_showsOwn)
			{
				parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Own.ParkManager;
			}
			else
			{
				parkManager = ServiceLocator.Instance.GetService<IInstanceManager>().Friend.ParkManager;
			}

			Refresh(parkManager.ParkData.cell_height, parkManager.ParkData.cell_width);
		}

		private void CreateBorderPart(int x, int y, List<GameObject> list)
		{
			// The position is set while the object has no parent; SetParent with
			// worldPositionStays false keeps it as a local position, so the whole frame moves with
			// this component's transform.
			GameObject go = Instantiate(BorderPrefab);
			go.transform.position = new Vector3(x + 1, 0, y);
			go.transform.SetParent(transform, false);
			list.Add(go);
		}

		#region Message Handling
		private void OnParkReceived(ParkMessage msg)
		{
			Refresh();
		}
		
		private void OnParkResized(ParkResizeMessage msg)
		{
			Refresh();
		}

		private void OnParkSwitched(ParkSwitchedMessage msg)
		{
			Refresh();
		}
		#endregion
	}
}
