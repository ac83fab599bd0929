/*
 * Pointer drag source. In Awake it gets the DragDropManager and the IDragObjectDataProvider on the
 * same GameObject. Begin, drag and end events go to the manager first and then to a hook that
 * subclasses can override. Begin starts the manager's drag for the provider's data, and end clears
 * the shared dragged item.
 */
using System;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.DragDrop;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalsaNia.Scripts.UI
{
    public class DragObject : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        protected DragDropManager _manager;
        protected IDragObjectDataProvider _data;

        private void Awake()
        {
            _manager = ServiceLocator.Instance.GetService<DragDropManager>();
            _data = gameObject.GetComponent<IDragObjectDataProvider>();
            // A missing provider is an error in Awake, so the component cannot run without one.
            if (_data == null)
            {
                throw new Exception("no IDragObjectDataProvider found on gameObject with DragObject component");
            }
        }

        #region IBeginDragHandler implementation

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            _manager.DoDragDrop(_data);
            InternalBeginDrag(eventData);
        }

        protected virtual void InternalBeginDrag(PointerEventData eventData)
        {
        }

        #endregion

        #region IDragHandler implementation

        public virtual void OnDrag(PointerEventData eventData)
        {
            _manager.OnDrag(eventData);
            InternalDrag(eventData);
        }

        protected virtual void InternalDrag(PointerEventData eventData)
        {
        }

        #endregion

        #region IEndDragHandler implementation

        /// <summary>
        /// Not virtual; subclasses extend the end of a drag through InternalEndDrag, which runs
        /// after the manager has already cleared ItemBeingDragged.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            _manager.OnEndDrag(eventData);
            InternalEndDrag(eventData);
        }

        protected virtual void InternalEndDrag(PointerEventData eventData)
        {
        }

        #endregion
    }
}
