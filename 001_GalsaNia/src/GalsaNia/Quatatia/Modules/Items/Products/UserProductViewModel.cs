/*
 * List row view model for one product in the player's warehouse. On top of the base name and
 * image, it shows the count, the unit sell price and the price of the whole stack. Assigning
 * UserProduct sets the inherited Template, which redraws the row. It also exposes a sprite, drag
 * source and transform for dragging. When its toggle reports selection, it sends
 * UserProductSelected up the hierarchy.
 */
using GalsaNia.Quatatia.Modules.Cards.Scripts;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class UserProductViewModel : ProductViewModel
    {
        public AmountLabel Count;

        public Text SellPrize;

        public Text SellAllPrize;

        public Toggle Toggle;

        public GameObject ActiveState;

        IUserProduct _userProduct;

        private ParkSimulator _parkSimulator;

        public IUserProduct UserProduct
        {
            get
            {
                return _userProduct;
            }

            set
            {
                _userProduct = value;
                // Null clears both the product and the template, leaving the row blank.
                Template = value == null ? null : value.ProductTemplate;
            }
        }

        public string GameObjectType
        {
            get
            {
                if (Template != null)
                {
                    return Template.GameObjectType;
                }
                return string.Empty;
            }
            set
            {
            }
        }

        protected override void registerServices()
        {
            base.registerServices();

            _parkSimulator = _serviceLocator.GetService<ParkSimulator>();
        }

        protected override void Init()
        {
            base.Init();
        }

        protected override void Refresh()
        {
            base.Refresh();

            // ActiveState must be assigned; it shows only while a template is set.
            ActiveState.gameObject.SetActive(Template == null ? false : true);

            if (Template == null)
            {
                return;
            }

            // A template set without a user product hides the count and skips the prices.
            if (UserProduct == null)
            {
                if (Count != null)
                {
                    Count.gameObject.SetActive(false);
                }
                return;
            }

            if (Count != null)
            {
                Count.gameObject.SetActive(true);
                Count.SetAmount(UserProduct.Count);
            }

            if (SellPrize != null)
            {
                SellPrize.gameObject.SetActive(true);
                SellPrize.text = UserProduct.ProductTemplate.SellNormalized + string.Empty;
            }

            if (SellAllPrize != null)
            {
                SellAllPrize.gameObject.SetActive(true);
                // Example: SellNormalized 12 and Count 5 show 12 and 60.
                SellAllPrize.text = (UserProduct.ProductTemplate.SellNormalized * UserProduct.Count) + string.Empty;
            }
        }

        /// <summary>
        /// Reads the sprite from the image's current product, so ProductImage must be assigned.
        /// </summary>
        public Sprite Sprite { get { return ProductUtils.GetProductImageSprite(ProductImage.Product); } }

        public object DragSource
        {
            get
            {
                return UserProduct;
            }
        }

        public Transform DragObjectPosition
        {
            get
            {
                return this.gameObject.transform;
            }
        }

        public void Selected(bool active)
        {
            if (Template != null && active)
            {
                // Only a selected row with a product notifies. This call uses the default options,
                // so it requires a receiver, unlike the deselect call in the list.
                gameObject.SendMessageUpwards("UserProductSelected", _userProduct);
            }
        }
    }
}
