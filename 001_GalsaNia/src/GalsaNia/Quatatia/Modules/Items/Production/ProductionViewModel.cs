/*
 * Shows the details of one production for a selected slot: the source products needed for the
 * current quantity in a paged list, the result product's title and description, and a time label.
 * SelectedSlot must be set before Production or SelectedConversion, because their setters call
 * Refresh, which reads the slot. When the slot's conversion equals the shown one, the view acts as
 * a running production with a countdown and finish button. Otherwise it previews a new production
 * whose quantity IncreaseAmount and DecreaseAmount keep between 1 and the slot's MaxProduction.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Setttings for paged list that display products needed to finish the production.
        /// </summary>
        public PagedListConfig FromProductsList;

        /// <summary>
        /// Built once in OnAwake; rows are filled by UpdateProduct and cleared by ResetProduct.
        /// </summary>
        PagedListProvider<ProductUserCount, ProductQuantity> _fromProductsContentProvider;

        /// <summary>
        /// Display for the result product.
        /// </summary>
        public Products.Scripts.ProductQuantity ResultProduct;

        /// <summary>
        /// List for needed tools.
        /// </summary>
        public Transform RequiredToolArea;

        public Text TimeLabel;
        public Text TitleLabel;
        public Text DescriptionLabel;
        public Image LockedOverlay;
        
        public Button ButtonStart;
        public Button ButtonAccelerate;
        public Button ButtonFinish;
        public Button ButtonIncrease;
        public Button ButtonDecrease;
        public Button ButtonCancel;

        /// <summary>
        /// Starts at 0 and is at least 1 once SetQuantity has run.
        /// </summary>
        int _quantity;

        public override void OnAwake()
        {
            base.OnAwake();
            if (_fromProductsContentProvider == null)
            {
                _fromProductsContentProvider = new PagedListProvider<ProductUserCount, ProductQuantity>(FromProductsList)
                {
                    UpdateDelegate = UpdateProduct,
                    ResetDelegate = ResetProduct
                };
            }
        }

        protected override void Init()
        {
            base.Init();
            StartTimer(1f);
        }

        public IProductionSlot SelectedSlot { get; set; }

        IProduction _production;

        public IProduction Production
        {
            get { return _production; }
            set
            {
                _production = value;
                Refresh();
            }
        }

        /// <summary>
        /// Reads and writes through _production, so Production must be set before this is used.
        /// </summary>
        public IProductConversion SelectedConversion
        {
            get { return _production.ProductConversion; }
            set
            {
                _production.ProductConversion = value;
                Refresh();
            }
        }

        /// <summary>
        /// Read-only; it changes only through SetQuantity.
        /// </summary>
        public int Quantity
        {
            get { return _quantity; }
        }

        protected IProductManager _productManager;

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
        }

        protected virtual void Refresh()
        {
            if (Production == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            
            // A slot busy with a different conversion hides every action button, since this view
            // cannot act on it.
            if (SelectedSlot.ProductConversion != null && SelectedSlot.ProductConversion != _production.ProductConversion)
            {
                if (ButtonIncrease != null)
                {
                    ButtonIncrease.gameObject.SetActive(false);
                }
                if (ButtonDecrease != null)
                {
                    ButtonDecrease.gameObject.SetActive(false);
                }
                if (ButtonStart != null)
                {
                    ButtonStart.gameObject.SetActive(false);
                }
                if (ButtonFinish != null)
                {
                    ButtonFinish.gameObject.SetActive(false);
                }
                if (ButtonAccelerate != null)
                {
                    ButtonAccelerate.gameObject.SetActive(false);
                }
                if (ButtonCancel != null)
                {
                    ButtonCancel.gameObject.SetActive(false);
                }
            }
            // Any mismatch, including an idle slot whose conversion is null, starts a preview at
            // quantity 1.
            if (SelectedSlot.ProductConversion != _production.ProductConversion)
            {
                SetQuantity(1);
            }

            UpdateTime();

            // Requires a non-null conversion on the production.
            DescriptionLabel.text = SelectedConversion.ProductResult.Product.DescriptionTranslation;
            TitleLabel.text = SelectedConversion.ProductResult.Product.Translation;
        }

        protected virtual void SetQuantity(int amount)
        {
            // Clamps to 1, so DecreaseAmount at quantity 1 asks for 0 and the quantity stays at 1.
            if (amount < 1)
            {
                amount = 1;
            }

            _quantity = amount;

            UpdateProducts();
            UpdateTime();

            if (ButtonStart != null)
                ButtonStart.interactable = Quantity > 0;
        }

        /// <summary>
        /// Rebuilds the source rows. Each required count is _quantity times the per-unit amount, so
        /// 3 units of a conversion needing 2 of a product show 6, paired with the user's stock from
        /// the product manager.
        /// </summary>
        protected void UpdateProducts()
        {
            List<ProductUserCount> conversionResultData = new List<ProductUserCount>();
            if (SelectedConversion != null)
            {
            }
            else
            {
                // Reset when no conversion
                ResultProduct.ProductCount = null;
            }

            List<ProductUserCount> productSourceData = new List<ProductUserCount>();
            if (SelectedConversion != null)
            {
                foreach (var conversionEntry in SelectedConversion.ProductSources)
                {
                    productSourceData.Add(new ProductUserCount
                    {
                        Product = conversionEntry.Product,
                        Count = _quantity * conversionEntry.Quantity,
                        UserCount = _productManager.GetProductCount(conversionEntry.Product.Id),
                    });
                }
            }

            _fromProductsContentProvider.UpdateData(productSourceData, false);
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();
            // Ticks only for a running production of the shown conversion; the finish button
            // appears once the remaining seconds reach zero.
            if (SelectedSlot.CompletionTime != null && SelectedSlot.ProductConversion == _production.ProductConversion)
            {
                UpdateTime();
                ButtonFinish.gameObject.SetActive(SelectedSlot.CompletionTime.GetRemainingSeconds() <= 0);
            }
        }

        protected virtual void UpdateTime()
        {
            if (TimeLabel == null)
            {
                return;
            }

            // Running mode shows the countdown or the finished text, with a prompt when there is
            // no completion time. Preview mode shows quantity times per-unit duration; for
            // example, 4 units at 30 pass 120 to timeString.
            if (SelectedSlot.ProductConversion == _production.ProductConversion)
            {
                if (SelectedSlot.CompletionTime != null)
                {
                    TimeLabel.text =  SelectedSlot.CompletionTime.GetRemainingSeconds() <= 0 ? "Finished" : Helper.DateUtils.timeString(SelectedSlot.CompletionTime.GetRemainingSeconds());
                }
                else
                {
                    TimeLabel.text = "Assign worker now!";
                }
            }
            else
            {
                TimeLabel.text = Helper.DateUtils.timeString((Quantity) * SelectedConversion.Duration);
            }
        }

        public void IncreaseAmount()
        {
            // Stops at the slot's MaxProduction; the buttons are updated even when the quantity
            // does not change.
            if (Quantity + 1 <= SelectedSlot.MaxProduction)
            {
                SetQuantity(Quantity + 1);
            }
            UpdateButtons();
        }

        public void DecreaseAmount()
        {
            if (Quantity - 1 >= 0)
            {
                SetQuantity(Quantity - 1);
            }
            UpdateButtons();
        }

        void UpdateButtons()
        {
            // Increase is hidden at MaxProduction and decrease at 1, matching the clamp in
            // SetQuantity.
            ButtonIncrease.gameObject.SetActive(Quantity < SelectedSlot.MaxProduction);
            ButtonDecrease.gameObject.SetActive(Quantity > 1);
        }

        protected virtual void UpdateProduct(ProductQuantity vm, ProductUserCount data)
        {
            // Highlighting and the user's stock are shown only in preview, not for a production
            // already running.
            vm.HighlightValidCount = SelectedSlot.ProductConversion != _production.ProductConversion;
            vm.ShowUserCount = SelectedSlot.ProductConversion != _production.ProductConversion;
            vm.ProductCount = data;
        }

        protected void UpdateResultProduct(ProductQuantity vm, ProductUserCount data)
        {
            // Result rows never highlight and never show the user's count.
            vm.HighlightValidCount = false;
            vm.ShowUserCount = false;
            vm.ProductCount = data;
        }

        protected void ResetProduct(ProductQuantity vm)
        {
            vm.ProductCount = null;
        }

        protected void ResetTool(ProductImage vm)
        {
            // Clears the tool image and hides its GameObject.
            vm.Product = null;
            vm.gameObject.SetActive(false);
        }
    }
}
