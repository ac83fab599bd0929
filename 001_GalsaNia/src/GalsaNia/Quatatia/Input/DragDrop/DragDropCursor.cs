/*
 * Scene component that holds the drag icon image and registers itself with the DragDropManager in
 * Awake. It must have woken before any drag or click operation starts.
 */
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Input.DragDrop
{
    public class DragDropCursor : MonoBehaviour
    {
        public Image DragDropIcon;

        private DragDropManager _manager;

        private void Awake()
        {
            _manager = ServiceLocator.Instance.GetService<DragDropManager>();
            _manager.RegisterCursor(this);
        }
    }
}
