/*
 * Input mode that cancels itself as soon as the pointer is released, and lets the view scroll when
 * the pointer reaches the screen border.
 */
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Input;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductPlacementInputMode : InputMode
    {
        public ProductPlacementInputMode() {}

        public override void SetDown(bool down, Cell cell)
        {
            base.SetDown(down, cell);

            if (!down)
            {
                Cancel();
            }
        }

        public override bool ShouldScrollAtBorder 
        {
            get { return true; }
        }
    }
}
