using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;
using UnityEngine.Purchasing;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Payment
{
    /// <summary>
    /// The game's controller of real-money purchases. Setup loads the products the server offers
    /// (Payment.getPaymentConfigs) and connects them to the app store. A purchase the store reports
    /// paid is sent to the server (Payment.verifyPurchase), which books it and answers the new balance;
    /// only then is it confirmed to the store and a success published. A purchase the store declines
    /// or the server does not book ends with a PaymentFailMessage.
    /// </summary>
    public class PaymentController : MonoBehaviour, IStoreListener
    {
        public static PaymentController Instance { get; private set; }

        /// <summary>
        /// The panel that offers the products; Open shows it.
        /// </summary>
        public GameObject PaymentWindow;

        private List<VOPaymentConfig> _configs = new List<VOPaymentConfig>();
        private BaseService _service;
        private IMessageBus _bus;
        private string _country;
        private float _baseExchangeFactor;
        private int _userId;
        private bool _useStore;

        /// <summary>
        /// The store is connected.
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// The server's products are loaded.
        /// </summary>
        public bool HasData { get; private set; }

        public IStoreController StoreController { get; private set; }

        public VOPaymentConfig StarterPackageConfig
        {
            get { return _configs.FirstOrDefault(each => each.isProductPackage); }
        }

        /// <summary>
        /// The product of the last purchase the server booked; null before any.
        /// </summary>
        public VOPaymentConfig LastPurchaseConfig { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void Setup(int gameId, string country, float baseExchangeFactor, int userId, bool useStore)
        {
            _country = country;
            _baseExchangeFactor = baseExchangeFactor;
            _userId = userId;
            _useStore = useStore;
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _service = new BaseService(ServiceLocator.Instance.GetService<IRemoteServices>(), "Payment");
            new UpJsonCall<List<VOPaymentConfig>>(_service, "getPaymentConfigs").Call(OnPaymentConfigs, OnPaymentConfigsError, gameId, country);
        }

        public void Open()
        {
            PaymentWindow.SetActive(true);
        }

        public void Purchase(string productId)
        {
            StoreController.InitiatePurchase(productId);
        }

        public float GetBaseExchangeFactor()
        {
            return _baseExchangeFactor;
        }

        /// <summary>
        /// The currency the store prices its products in, else the currency of the player's country.
        /// </summary>
        public string GetCurrency()
        {
            var product = StoreController != null ? StoreController.products.all.FirstOrDefault(each => !string.IsNullOrEmpty(each.metadata.isoCurrencyCode)) : null;
            return product != null ? product.metadata.isoCurrencyCode : new RegionInfo(_country).ISOCurrencySymbol;
        }

        private void OnPaymentConfigs(List<VOPaymentConfig> configs)
        {
            _configs = configs;
            HasData = true;
            if (_useStore && StoreController == null)
            {
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (var config in configs)
                {
                    builder.AddProduct(config.Identifier, ProductType.Consumable);
                }
                UnityPurchasing.Initialize(this, builder);
            }
        }

        private void OnPaymentConfigsError(WebError error)
        {
            Logger.Log("[Payment] payment configs not loaded: " + error.message, LogLevel.Warning);
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
            Ready = true;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Logger.Log("[Payment] store not available: " + error, LogLevel.Warning);
        }

        /// <summary>
        /// The store reports the product paid: the server verifies the receipt and books it. The
        /// purchase stays pending at the store until the server has answered.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            var config = _configs.FirstOrDefault(each => each.Identifier == product.definition.id);
            new UpJsonCall<VerifyPurchaseResponse>(_service, "verifyPurchase").Call(
                response => OnPurchaseVerified(product, config, response),
                error => OnPurchaseVerifyFault(error),
                _userId, product.definition.id, product.receipt);
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Logger.Log("[Payment] purchase of " + product.definition.id + " failed: " + reason);
            _bus.Publish(new PaymentFailMessage<VerifyPurchaseResponse>(this));
        }

        #endregion

        private void OnPurchaseVerified(Product product, VOPaymentConfig config, VerifyPurchaseResponse response)
        {
            StoreController.ConfirmPendingPurchase(product);

            if (response.Balance != null)
            {
                ServiceLocator.Instance.GetService<IBalanceProvider>().Balance = response.Balance;
            }

            if (response.Result == PaymentResultIdent.Success)
            {
                LastPurchaseConfig = config;
                _bus.Publish(new PaymentSuccessMessage<VerifyPurchaseResponse>(this, response));
                _bus.Publish(new PremiumPaymentSucceededMessage(this));
            }
            else
            {
                Logger.Log("[Payment] purchase of " + product.definition.id + " not booked: " + response.ErrorReason + " " + response.Detail);
                _bus.Publish(new PaymentFailMessage<VerifyPurchaseResponse>(this));
            }
        }

        /// <summary>
        /// Not confirmed to the store: it reports the purchase again at the next start.
        /// </summary>
        private void OnPurchaseVerifyFault(WebError error)
        {
            Logger.Log("[Payment] purchase not verified: " + error.message);
            _bus.Publish(new PaymentFailMessage<VerifyPurchaseResponse>(this));
        }
    }
}
