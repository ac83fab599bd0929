/*
 * Displays one product conversion as a row: the source products, each with its required quantity
 * next to the player's stock, then an image, then the resulting product. SetData stores the
 * conversion and calls Refresh. Refresh builds a ProductUserCount list and hands it to the list
 * provider, which calls UpdateConversion for each entry's item view. Refresh needs Init to have
 * created the provider and registerServices to have fetched the product manager.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using UnityEngine;
using GalsaNia.Quatatia.Payment.Scripts;

namespace GalsaNia.Quatatia.Modules.Items.Production.Scripts
{
    public class ProductConversionViewModel : ViewModelBehavior
    {
        /// <summary>
        /// List whose items are filled by the source provider, one item per source entry.
        /// </summary>
        public ListConfig SourceProducts;
        public ProductQuantity ResultProduct;

        public RectTransform ImageRectTransform;

        private ListProvider<ProductUserCount, ProductQuantity> _sourceProvider;
        /// <summary>
        /// Number of source entries shown by the last Refresh that had a conversion; a Refresh with
        /// a null conversion leaves it unchanged.
        /// </summary>
        private int _sourceProductCount;
        private IProductConversion _conversion;
        private IProductManager _productManager;

        public int SourceProductCount
        {
            get
            {
                return _sourceProductCount;
            }
        }
        public IProductConversion Conversion
        {
            get { return _conversion; }
            private set { _conversion = value; }
        }

        private RectTransform _sourceProductsRectTransform;
        private RectTransform _resultProductRectTransform;

        public void SetData(IProductConversion conversion)
        {
            Conversion = conversion;
            Refresh();
        }

        public virtual void Refresh()
        {
            // A null conversion hides the whole row rather than clearing its items.
            if (Conversion == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            var productList = new System.Collections.Generic.List<ProductUserCount>();

            foreach (var product in Conversion.ProductSources)
            {
                // Count is what the conversion consumes and UserCount is the player's current
                // stock, so a source needing 3 while the player holds 1 carries both numbers.
                productList.Add(new ProductUserCount()
                {
                    Product = product.Product,
                    Count = product.Quantity,
                    UserCount = _productManager.GetProductCount(product.Product.Id)
                });
            }

            _sourceProvider.UpdateData(productList);

            _sourceProductCount = productList.Count;

            // The result is output rather than a requirement, so the player's stock and the
            // valid-count highlight are switched off for it.
            ResultProduct.HighlightValidCount = false;
            ResultProduct.ShowUserCount = false;

            ResultProduct.ProductCount = new ProductUserCount()
            {
                Product = Conversion.ProductResult.Product,
                Count = Conversion.ProductResult.Quantity
            };
        }

        protected override void Init()
        {
            base.Init();
            // The provider is created only once, so repeated Init calls keep the same provider and
            // delegate.
            if (_sourceProvider == null)
            {
                _sourceProvider = new ListProvider<ProductUserCount, ProductQuantity>(SourceProducts)
                {
                    UpdateDelegate = UpdateConversion
                };
            }

            _sourceProductsRectTransform = SourceProducts.gameObject.GetComponent<RectTransform>();
            _resultProductRectTransform = ResultProduct.gameObject.GetComponent<RectTransform>();
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
        }

        private void UpdateConversion(ProductQuantity vm, ProductUserCount data)
        {
            vm.ProductCount = data;
        }

        /// <summary>
        /// Expects at least three x values: index 0 moves the source list, 1 the image and 2 the
        /// result, and each keeps its current y. Needs Init to have cached the two rect transforms
        /// first.
        /// </summary>
        public void SetPositions(float[] xPositions)
        {
            _sourceProductsRectTransform.anchoredPosition = new Vector2(xPositions[0], _sourceProductsRectTransform.anchoredPosition.y);
            ImageRectTransform. anchoredPosition = new Vector2(xPositions[1], ImageRectTransform.anchoredPosition.y);
            _resultProductRectTransform.anchoredPosition = new Vector2(xPositions[2], _resultProductRectTransform.anchoredPosition.y);
        }
    }
}
