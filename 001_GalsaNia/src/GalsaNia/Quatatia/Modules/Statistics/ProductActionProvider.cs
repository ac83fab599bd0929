/*
 * Keeps per-product counters for "produced" and "sold". Its lifecycle matches the animal provider:
 * InitializeSelf subscribes to getProductActions completion and seeds from the cached start data,
 * each completion replaces the whole map, and the first one marks the service initialized.
 * ProvidesAction answers from the two fixed names, not from loaded data. ProductAction keeps its
 * own id under "product_id" inside the same dictionary.
 */
using Galsania.Quatatia.Modules.StartData;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;
using UnityEngine;


namespace GalsaNia.Quatatia.Modules.Statistics
{
    public class ProductActionProvider : ActionProvider<ProductAction>
    {
        private readonly IFactoryManager _factoryManager;

        private readonly StartDataManager _startDataManager;

        public ProductActionProvider(IMessageBus bus, UserService userService, Quatatia.Modules.Statistics.IStatistics statistics, IFactoryManager factoryManager, StartDataManager startDataManager)
            : base(bus, userService, statistics)
        {
            _factoryManager = factoryManager;

            _startDataManager = startDataManager;
        }

        protected override void InitializeSelf()
        {
            _userService.getProductActions.OnComplete += getProductActions_OnComplete;
            // Seeds the counters from cached start data when it exists, before any server reply.
            if (_startDataManager.CachedResponse != null)
                getProductActions_OnComplete(_startDataManager.CachedResponse.Products_getProductActions);
        }

        protected override void DeInitializeSelf()
        {
            _userService.getProductActions.OnComplete -= getProductActions_OnComplete;
        }


        /// <summary>
        /// The "sold" string equals AnimalActions.SOLD, so both providers can claim that name.
        /// </summary>
        public override bool ProvidesAction(string action)
        {
            return action == ProductActions.PRODUCED || action == ProductActions.SOLD;
        }


        /// <summary>
        /// For example ("produced", 5, 2) gives produced 2, sold 0 and product_id 5.
        /// </summary>
        protected override ProductAction CreateAction(string action, int id, int progress)
        {
            ProductAction newAction = new ProductAction { ProductId = id };

            newAction[ProductActions.PRODUCED] = (action == ProductActions.PRODUCED) ? progress : 0;
            newAction[ProductActions.SOLD] = (action == ProductActions.SOLD) ? progress : 0;

            return newAction;
        }


        void getProductActions_OnComplete(List<ProductAction> response)
        {
            // The server list replaces all local counts; a repeated ProductId makes Add throw
            // ArgumentException.
            _actions.Clear();
            foreach (ProductAction pa in response)
            {
                _actions.Add(pa.ProductId, pa);
            }

            // Only the first completion sets the flag.
            if (!IsInitialized)
                IsInitializedSelf = true;
        }
    }

    /// <summary>
    /// Holds the key names used by ProductActionProvider.
    /// </summary>
    public class ProductActions
    {
        public const string PRODUCED = "produced";
        public const string SOLD = "sold";

    }

    public class ProductAction : BaseAction
    {
        /// <summary>
        /// Stored as the "product_id" entry in the same dictionary as the counters.
        /// </summary>
        public int ProductId
        {
            get { return this["product_id"]; }
            set { this["product_id"] = value; }
        }
    }

}
