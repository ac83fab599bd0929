/*
 * Shows an offered merchant slot as a popup with the requested products, a total reward price, the
 * experience gained and a countdown until the offer expires. ProcessData creates the list provider
 * on the first call and reuses it later. It pushes the slot's tasks into the list, and each row
 * receives its task through UpdateTask. It then works out the price and experience from server
 * constants. The timer started in OnEnable calls Refresh on each tick, and Refresh closes the
 * popup once the slot has expired. MerchantTaskViewModel draws one task row by comparing the
 * current product count with the task target.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using Galsania.Quatatia.Modules.Merchant;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Upgrades.Payment;
using GalsaNia.Quatatia.Modules.Upgrades;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using Galsania.Quatatia.Modules.Merchant.DataTransfer;

namespace Galsania.Quatatia.Modules.Merchant.Scripts {
    public class MerchantNotification : AbstractNotification<MerchantNotificationData>
    {
        public Text Title;
        public Text Time;
        public PriceDisplayConfig Price;
        public Text Experience;
        public ListConfig MerchantTaskListConfig;

        private ListProvider<VOMerchantTask, MerchantTaskViewModel> _productsDataProvider;
        private MerchantNotificationData _merchantData;

        public void OnDisable()
        {
            StopTimer();
        }

        public void OnEnable()
        {
            StartTimer(1);
        }

        protected override void ProcessData(MerchantNotificationData data)
        {
            _notificationData = data;
            _merchantData = data;
            Title.text = data.Title;

            // The provider is built only once, so later data updates refill the same list.
            if (_productsDataProvider == null)
            {
                _productsDataProvider = new ListProvider<VOMerchantTask, MerchantTaskViewModel>(MerchantTaskListConfig)
                {
                    UpdateDelegate = UpdateTask,
                };
            }

            _productsDataProvider.UpdateData(data.Slot.Tasks);
            // The base price is the sum of target times sell price for each task; for example, 3 ×
            // 10 plus 2 × 25 gives 80.
            int basePrice = data.Slot.Tasks.Sum(each => each.Target * each.Product.SellPrice);
            // The base price is scaled by a constant and the int cast truncates the result; a
            // factor of 1.5 turns 80 into 120.
            VOPrice price = new VOPrice(-1, (int)(basePrice * GalsaNia.Quatatia.Services.Const.Get("merchant_task_sell_price_factor")), Currency.Default,0, 0, string.Empty);
            Price.Price = price;

            // Experience is worked out from the scaled price, not the base sum; with a base of 10,
            // a price of 120 and a factor of 0.1 it is ceil(22) = 22.
            int experience = (int)Math.Ceiling(GalsaNia.Quatatia.Services.Const.Get("merchant_base_xp") + price.Price * GalsaNia.Quatatia.Services.Const.Get("merchant_sell_xp_factor"));
            Experience.text = experience.ToString();

            Refresh();
        }

        private void UpdateTask(MerchantTaskViewModel vm, VOMerchantTask task)
        {
            vm.Task = task;
        }

        protected override void OnTimerTick()
        {
            base.OnTimerTick();
            Refresh();
        }

        private void Refresh()
        {
            if (_merchantData == null || _merchantData.Slot == null)
                return;

            float remainingSeconds = _merchantData.Slot.ExpiresDelta.GetRemainingSeconds();

            // An expired offer closes the popup instead of showing a zero or negative time.
            if (remainingSeconds <= 0)
                Close();
            else
                Time.text = DateUtils.timeSpanString(remainingSeconds, true);
        }
    }

    /// <summary>
    /// This one data type feeds both the offer popup and the building notification, and only the
    /// building notification reads Content.
    /// </summary>
    public class MerchantNotificationData : INotificationData
    {
        public VOMerchantTaskSlot Slot { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public PopupPriority Priority { get; set; }
        public bool ShowInForeignPark { get; set; }
        public bool Minimizeable { get; set; }
    }

    
    public class MerchantTaskViewModel : ViewModelBehavior
    {
        public ProductImage Product;
        public Text TargetCount;
        public Text CurrentCount;
        public Image Checkmark;

        private VOMerchantTask _task;
        private IProductManager _productManager;

        /// <summary>
        /// Setting the task redraws the row at once.
        /// </summary>
        public VOMerchantTask Task
        {
            get { return _task; }
            set
            {
                _task = value;
                Refresh();
            }
        }

        protected override void Init()
        {
            base.Init();
            // The product manager only exists after Init, so any Refresh run before it does
            // nothing; calling Refresh here draws a task that was set earlier.
            _productManager = _serviceLocator.GetService<IProductManager>();
            Refresh();
        }

        private void Refresh()
        {
            if (_task != null && _productManager != null)
            {
                int currentCount = _productManager.GetProductCount(Task.ProductId);
                Product.Product = Task.Product;
                CurrentCount.text = currentCount.ToString();
                // TargetCount is optional in the layout, but Product, CurrentCount and Checkmark
                // must be assigned.
                if (TargetCount != null)
                {
                    TargetCount.text = "x" + Task.Target.ToString();
                }
                // The checkmark shows when stock meets the target; for example, an owned count of
                // 5 against a target of 5 shows it.
                Checkmark.gameObject.SetActive(Task.Target <= currentCount);
            }
        }
    }
}
