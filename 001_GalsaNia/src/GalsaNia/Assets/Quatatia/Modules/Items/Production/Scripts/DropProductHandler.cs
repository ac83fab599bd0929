/*
 * Handles an IProductConversion dropped onto a production slot: unless no slot view model is
 * assigned or the slot is locked, the ProductSelectionViewModel on the dragged object is passed to
 * that slot.
 */
using UnityEngine.EventSystems;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;

namespace GalsaNia.Assets.Quatatia.Modules.Items.Production.Scripts
{
    public class DropProductHandler : DropHandler<IProductConversion>
    {
        public ProductionSlotViewModel SlotViewModel;

        protected override void InternalDrop(PointerEventData eventData, IProductConversion droppedObject)
        {
            if (SlotViewModel != null && !SlotViewModel.Slot.Locked)
            {
                SlotViewModel.OnProductSelected(eventData.pointerDrag.GetComponent<ProductSelectionViewModel>());
            }
        }
    }
}
