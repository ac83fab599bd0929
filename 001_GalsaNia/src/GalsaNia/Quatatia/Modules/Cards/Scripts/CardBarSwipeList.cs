/*
 * Swipe list for the card bar that passes some drags through to card objects. OnDrag treats a drag
 * as a card drag while locked or when vertical movement reaches 10 units, and forwards it as
 * OnDragEvent to the hovered and pressed objects. It remembers this, so OnEndDrag forwards the end
 * only for those drags. Locking, derived from whether any card toggle is on, stops list dragging.
 */
using System;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Quatatia.Modules.Cards.Scripts
{
	public class CardBarSwipeList : UpdatableWrapContent,
		IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		public bool dragging;

		private bool _draggingCard;


		public void OnDrag(PointerEventData eventData)
		{
			// Smaller vertical moves on an unlocked list are left to the list's own scrolling.
			if (Locked || Math.Abs(eventData.delta.y) >= 10f)
			{
				_draggingCard = true;

				if (eventData.pointerEnter != null)
				{
					eventData.pointerEnter.SendMessageUpwards("OnDragEvent", eventData, SendMessageOptions.DontRequireReceiver);
				}

				if (eventData.lastPress != null)
				{
					eventData.lastPress.SendMessageUpwards("OnDragEvent", eventData, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public void SetSwipeListLocked(ToggleGroupExpanded group)
		{
			SetSwipeListLocked(group.AnyTogglesOn());
		}

		public void SetSwipeListLocked(bool locked)
		{
			Locked = locked;

			if (Locked)
			{
				dragging = false;
				_dragDeltaTime = Int16.MaxValue;
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!Locked)
			{
				dragging = true;
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			dragging = false;

			if (!_draggingCard)
			{
				return;
			}

			_draggingCard = false;
			// lastPress is the object pressed when the drag started, so it receives the end of the
			// same drag it saw begin.
			eventData.lastPress.SendMessageUpwards("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
		}
	}
}
