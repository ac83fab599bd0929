/*
 * Fills a customer task popup from the slot in its notification data: a gender-based customer
 * icon, the requested product, owned versus required products, a localized title, sell price and
 * experience reward. registerServices fetches the product and customer managers, ProcessData
 * stores the data and Open reads it, so ProcessData has to run before Open. Each UI reference is
 * optional and skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public class CustomerTaskNotification : AbstractNotification<CustomerTaskNotificationData>
    {
        /// <summary>
        /// Text colours for the progress line when owned products meet or miss the target.
        /// </summary>
        public Color EnoughProducts;
        public Color NotEnoughProducts;
        public Image CustomerImage;
        public Text TaskTitle;
        public Text TaskText;
        public ProductImage Product;
        public PriceDisplayConfig SellPrice;
        public Text XpReward;
        private IProductManager _productManager;

        private CustomerTaskNotificationData _customerData;
        private ICustomerManager _customerManager;

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _customerManager = _serviceLocator.GetService<ICustomerManager>();
        }

        protected override void ProcessData(CustomerTaskNotificationData data)
        {
            _customerData = data;
        }

        public override void Open()
        {
            base.Open();
            // The lowercased gender name selects both the icon sprite path and the title
            // localisation key; the slot needs an assigned customer here.
            string iconQualifier = _customerData.CustomerSlot.AssignedCustomer.Gender.ToString().ToLower();

            if (CustomerImage != null)
            {
                Sprite customerImage = Resources.Load<Sprite>("Sprites/Icons/visitor_" + iconQualifier);
                CustomerImage.sprite = customerImage;
            }


            if (Product != null)
            {
                Product.Product = _customerData.CustomerSlot.Product;
            }

            if (TaskText != null)
            {
                int productCount = _productManager.GetProductCount(_customerData.CustomerSlot.Product.Id);
                // Shows owned over target then the product name, e.g. 3/5; owning 5 of 5 picks
                // EnoughProducts.
                TaskText.text = productCount + "/" + _customerData.CustomerSlot.Target + " " + _customerData.CustomerSlot.Product.Translation;
                TaskText.color = productCount >= _customerData.CustomerSlot.Target ? EnoughProducts : NotEnoughProducts;
            }

            if (TaskTitle != null)
            {
                // The array alternates placeholder names and their values.
                TaskTitle.text = Loca.Get("popup_customer_task_text_" + iconQualifier, new[]
                {
                    "amount", _customerData.CustomerSlot.Target + string.Empty,
                    "product", _customerData.CustomerSlot.Product.Translation
                });
            }

            if (SellPrice != null)
            {
                SellPrice.Price = _customerManager.GetSellPrice(_customerData.CustomerSlot);
            }

            if (XpReward != null)
            {
                XpReward.text = _customerManager.GetXpReward(_customerData.CustomerSlot).ToString();
            }
        }
    }
}
