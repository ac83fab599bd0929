/*
 * Shows an info panel while a pointer is held down on this object and hides it on release. If Info
 * is set, its Show and Hide are used; otherwise InfoGameObject is toggled active. With neither
 * set, both events do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Services;

namespace Galsania.Quatatia.Info
{
    public class InfoTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public InfoComponent Info;

        public GameObject InfoGameObject;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Info != null)
            {
                Info.Show();
            } 
            else if (InfoGameObject != null)
            {
                InfoGameObject.SetActive(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Checks the same fields in the same order as OnPointerDown, so release undoes
            // whatever the press showed.
            if (Info != null)
            {
                Info.Hide();
            }
            else if (InfoGameObject != null)
            {
                InfoGameObject.SetActive(false);
            }
        }
    }
}
