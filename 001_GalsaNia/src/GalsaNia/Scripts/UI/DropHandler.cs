/*
 * Generic UI drop target, active while DragDropManager.ItemBeingDragged holds a source of type T
 * that MayDrop accepts. Pointer enter then shows the highlight object, and a drop passes the
 * source to the BubblingAction's function. Pointer exit always hides the highlight, and Awake
 * hides it at the start. Subclasses narrow acceptance through MayDrop and replace the enter, exit
 * and drop steps through the Internal methods.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Scripts.UI
{
    public class DropHandler<T> : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public BubblingAction Action;
        public Transform DragDropHighlighting;

        private void Awake()
        {
            if (DragDropHighlighting != null)
            {
                DragDropHighlighting.gameObject.SetActive(false);
            }
        }

        #region IDropHandler implementation

        public void OnDrop(PointerEventData eventData)
        {
            // A source of another type, or no source, is ignored.
            if (DragDropManager.ItemBeingDragged != null 
                && DragDropManager.ItemBeingDragged.DragSource is T
                && MayDrop((T) DragDropManager.ItemBeingDragged.DragSource))
            {
                InternalDrop(eventData, (T) DragDropManager.ItemBeingDragged.DragSource);
            }
        }

        #endregion

        #region IPointerEnterHandler implementation

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (DragDropManager.ItemBeingDragged != null
                && DragDropManager.ItemBeingDragged.DragSource is T
                && MayDrop((T)DragDropManager.ItemBeingDragged.DragSource))
            {
                InternalPointerEnter(eventData, (T) DragDropManager.ItemBeingDragged.DragSource);
            }
        }

        #endregion

        #region IPointerExitHandler implementation

        public void OnPointerExit(PointerEventData eventData)
        {
            InternalPointerExit(eventData);
        }

        #endregion

        protected virtual void InternalDrop(PointerEventData eventData, T droppedObject)
        {
            if (Action != null)
            {
                // Calls Invoke directly with Action's functionName and the dropped object, so
                // Send's empty-name and interactable checks are not applied.
                Action.Invoke(Action.functionName, new object[] { droppedObject });
            }
        }

        protected virtual void InternalPointerEnter(PointerEventData eventData, T droppedObject)
        {
            // Cast to object so the null test compiles for any T; a value-type T never counts as
            // null.
            if (droppedObject as object != null && DragDropHighlighting != null)
            {
                DragDropHighlighting.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Accepts every source of type T unless a subclass overrides it.
        /// </summary>
        protected virtual bool MayDrop(T droppedObject)
        {
            return true;
        }

        protected virtual void InternalPointerExit(PointerEventData eventData)
        {
            if (DragDropHighlighting != null)
            {
                DragDropHighlighting.gameObject.SetActive(false);
            }
        }
    }
}
