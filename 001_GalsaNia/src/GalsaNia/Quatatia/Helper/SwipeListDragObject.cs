/*
 * Delays a list item's drag until the pointer has moved far enough from where it was pressed.
 * OnBeginDrag only resets the flag. Once both thresholds are exceeded, OnDrag sends
 * SetSwipeListLocked(true) up the hierarchy, starts the base drag and forwards every later move.
 * Ending the drag sends SetSwipeListLocked(false).
 */
using System;
using GalsaNia.Core.Utils;
using GalsaNia.Scripts.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeListDragObject : DragObject, IPointerDownHandler
    {
        [Range(0, 2048)]
        public int ThresholdX;

        [Range(0, 2048)]
        public int ThresholdY;

        private bool _startedDragging;

        /// <summary>
        /// The base begin-drag is not called here; OnDrag calls it once the thresholds are passed.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            _startedDragging = false;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (!_startedDragging)
            {
                Logger.Log("dragging x: " + Math.Abs(eventData.position.x - eventData.pressPosition.x), LogLevel.Debug);
                Logger.Log("dragging y: " + Math.Abs(eventData.position.y - eventData.pressPosition.y), LogLevel.Debug);
                // Both axes must strictly exceed their thresholds. With ThresholdX 20 and
                // ThresholdY 10, a 30 by 5 move does not start a drag.
                if (Math.Abs(eventData.position.x - eventData.pressPosition.x) > ThresholdX)
                {
                    if (Math.Abs(eventData.position.y - eventData.pressPosition.y) > ThresholdY)
                    {
                        _startedDragging = true;
                        gameObject.SendMessageUpwards("SetSwipeListLocked", true);
                        base.OnBeginDrag(eventData);
                    }
                }
            }

            if (_startedDragging)
            {
                base.OnDrag(eventData);
            }
        }

        protected override void InternalEndDrag(PointerEventData eventData)
        {
            base.InternalEndDrag(eventData);
            // Clearing the flag makes the next gesture check the thresholds again.
            _startedDragging = false;
            gameObject.SendMessageUpwards("SetSwipeListLocked", false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            gameObject.SendMessageUpwards("ActivateSlotAnimation", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
