/*
 * Binder component that calls its configured function through Binder's Invoke when TriggerAction
 * is called, passing its own GameObject as the only argument.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
    public class BubblingAction : Binder, IPointerClickHandler
    {
        public string functionName;
        public Trigger trigger;
        public bool BubbleIfNotInteractable;

        private Selectable _selectableComp;

        protected override void OnAwake()
        {
            base.OnAwake();
            _selectableComp = gameObject.GetComponent<Selectable>();
        }

        /// <summary>
        /// Does nothing when no function name is set. It also does nothing when the object has a
        /// Selectable that is not interactable and BubbleIfNotInteractable is false.
        /// </summary>
        private void Send()
        {
            if (string.IsNullOrEmpty(functionName))
            {
                return;
            }
            if (_selectableComp != null && !BubbleIfNotInteractable && !_selectableComp.interactable)
            {
                return;
            }

            Invoke(functionName, new object[] { gameObject });
        }

        public enum Trigger
        {
            OnClick,
            Custom
        }

        #region IPointerClickHandler implementation

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        #endregion

        public void TriggerAction()
        {
            Send();
        }
    }
}
