/*
 * Base view model that shows a product template's translated name and image, and redraws whenever
 * Template is assigned. Subclasses override Refresh to add their own fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductViewModel : ViewModelBehavior
    {
        public ProductImage ProductImage;

        public Image Placeholder;

        public Text Name;

        private IProductTemplate _template;

        public IProductTemplate Template
        {
            get
            {
                return _template;
            }
            set
            {
                _template = value;
                Refresh();
            }
        }

        /// <summary>
        /// With no template, it shows the Placeholder if one is wired and otherwise hides the whole
        /// object. With a template it does the reverse, then fills Name and ProductImage, skipping
        /// either one when it is unassigned.
        /// </summary>
        protected virtual void Refresh()
        {
            if (Template == null)
            {
                if (Placeholder != null)
                    Placeholder.gameObject.SetActive(true);
                else
                    gameObject.SetActive(false);

                return;
            }

            if (Placeholder != null)
                Placeholder.gameObject.SetActive(false);
            else
                gameObject.SetActive(true);

            if (Name != null)
            {
                Name.text = Template.Translation;
            }

            if (ProductImage != null)
            {
                ProductImage.gameObject.SetActive(true);
                ProductImage.Product = Template;
            }
        }
    }
}
