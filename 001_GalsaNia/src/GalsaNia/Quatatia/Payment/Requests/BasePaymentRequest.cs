/*
 * Base class for purchase requests that validate a selected price, may ask for confirmation, call
 * a payment service and report the outcome on the message bus. Execute runs ValidatePrice, which
 * fails on a missing price and otherwise either checks the balance on the client or, when there
 * are several price options, goes straight to OnValidatePriceSuccess. By default that hook calls
 * the abstract PerformPurchase. Subclasses may override it to show a ShowConfirmationPopup variant
 * whose yes button leads back to PerformPurchase. Service answers come back through
 * OnPerformPurchaseResult and OnPerformPurchaseFault, which route each outcome to the success
 * hooks or to OnFail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;

namespace GalsaNia.Quatatia.Payment.Requests
{
    /// <summary>
    /// TResponse is the concrete service answer. The explicit interface property exposes it as the
    /// base PaymentResponse.
    /// </summary>
    public abstract class BasePaymentRequest<TPaymentService, TResponse> : IPaymentRequest, IPaymentRequest<PaymentResponse> 
        where TResponse: PaymentResponse{
        
        /// <summary>
        /// UserLevel and Balance are assigned by the caller after construction, and
        /// ValidatePriceOnClient requires both.
        /// </summary>
        public IUserLevelProvider UserLevel { get; set; }
        /// <summary>
        /// Balance.Balance is read for sufficiency checks and failure popups.
        /// OnPerformPurchaseResult replaces it whenever the server sends a balance.
        /// </summary>
        public IBalanceProvider Balance { get; set; }
        public TPaymentService Service { get; private set; }
        /// <summary>
        /// Used without null checks by OnFail, the success path and every popup, so it must be set
        /// before Execute.
        /// </summary>
        public IMessageBus Bus { get; set; }
		/// <summary>
		/// Stays null until OnPerformPurchaseResult stores the server answer.
		/// </summary>
		public TResponse Response { get; private set; }

        protected IPrice _selectedPrice;
        protected bool _confirmPremiumCurrencyOnly;
        /// <summary>
        /// Quantity; confirmation popups display _selectedPrice.Price multiplied by this value.
        /// </summary>
        protected int _amount;
        /// <summary>
        /// Set only by the list constructor; it stays null with the single-price constructor.
        /// </summary>
        protected IEnumerable<IPrice> _priceOptions;
        /// <summary>
        /// True when more than one price option exists. ValidatePrice then skips the client balance
        /// check, leaving it to whatever runs once an option is chosen.
        /// </summary>
        protected bool _skipValidateStep;
        
        /// <summary>
        /// Single-price form: _skipValidateStep stays false, so Execute checks the balance on the
        /// client.
        /// </summary>
        public BasePaymentRequest(IPrice price, int amount, TPaymentService paymentService){
            SelectPrice(price);
            _amount = amount;
            Service = paymentService;
        }

        /// <summary>
        /// Preselects the first option. An empty sequence makes First throw
        /// InvalidOperationException. The sequence is enumerated twice (Count, then First), so a
        /// lazy query runs twice. Example: two prices give _skipValidateStep true, and one price
        /// gives false.
        /// </summary>
        public BasePaymentRequest(IEnumerable<IPrice> prices, TPaymentService paymentService, int amount = 1){
            _priceOptions = prices;
            _amount = amount;
            _skipValidateStep = _priceOptions.Count() > 1;
            SelectPrice(_priceOptions.First());
            Service = paymentService;
        }

        /// <summary>
        /// Callers holding the non-generic interface get the same typed Response object.
        /// </summary>
        PaymentResponse IPaymentRequest<PaymentResponse>.Response{ 
            get { return Response; } 
        }

        public void Execute()
        {
            ValidatePrice();
        }
        
        protected void SelectPrice(IPrice price){
            _selectedPrice = price;
        }

        /// <summary>
        /// A missing price fails with NoPriceSelected before anything reads _selectedPrice.
        /// </summary>
        protected void ValidatePrice(){
            if (_selectedPrice == null){
                Logger.Log("[Payment:r]ValidatePrice(): price was null!");
                OnFail(PaymentFailure.NoPriceSelected);
                return;
            }

            if (!_skipValidateStep) {
                ValidatePriceOnClient();
            } else {
                OnValidatePriceSuccess();
            }
        }

        /// <summary>
        /// Checks the balance against _selectedPrice and continues to OnValidatePriceSuccess only
        /// when it suffices; the bool tells which branch ran. If a provider is missing, it
        /// publishes the Invalid failure first and then throws, so both the error popup and the
        /// exception happen.
        /// </summary>
        protected bool ValidatePriceOnClient(IPrice price = null){
            if (UserLevel == null || Balance == null){
                OnFail(PaymentFailure.Invalid);
                throw new Exception("Payment Error: UserLevelProvider or BalanceProvider not set!");
            }

            // --- INSUFFICIENT BALANCE
            if (!Balance.Balance.IsSufficient(_selectedPrice))
            {
                // Default currency maps to Balance and any other currency maps to BalancePremium;
                // OnFail uses this to pick the popup button.
                OnFail((_selectedPrice.Currency == Currency.Default) ? PaymentFailure.Balance : PaymentFailure.BalancePremium);
                return false;
            }

            OnValidatePriceSuccess();
            return true;
        }

        /// <summary>
        /// The default goes straight to purchase. Overrides can show a confirmation or an option
        /// picker first.
        /// </summary>
        protected virtual void OnValidatePriceSuccess(){
            PerformPurchase();
        }

        protected virtual void OnFail(PaymentFailure paymentFailure){
            OnFail(paymentFailure, null);
        }

        /// <summary>
        /// Title and message start as generic texts and the switch may replace them. Only the two
        /// balance cases build a custom popup with a button.
        /// </summary>
        protected virtual void OnFail(PaymentFailure paymentFailure, string detail){
            string message = Loca.Get("purchase_fail_unknown");
            string title = Loca.Get("general_error");
            IPrice exchangePrice = null;
            IPrice price = null;
            NotificationDelegate onButtonClick = null;
            string buttonNameLocaKey = "alert_button_ok";
            ShowPopupMessage popupMessage = null;

            switch(paymentFailure){
                case PaymentFailure.Connection:
                    Logger.Log("[Payment:r]Connection failure occured: " + detail);
                    // Detail replaces the generic text only when it is non-empty.
                    // OnPerformPurchaseFault passes none, so transport faults show the generic
                    // message.
                    if (detail != null && detail.Length > 0) {
                        message = detail;
                    }
                    break;
                case PaymentFailure.Balance:
                    Logger.Log("[Payment:r]Insufficient balance!");
                    // Keys are built from the currency's lowercased ToString, so every currency
                    // needs its own _title and _text entries.
                    title = Loca.Get("purchase_error_balance_" + _selectedPrice.Currency.ToString().ToLower() + "_title");
                    message = Loca.Get("purchase_error_balance_" + _selectedPrice.Currency.ToString().ToLower() + "_text");
                    buttonNameLocaKey = "alert_button_bank";
                    exchangePrice = _selectedPrice;
                    onButtonClick = OnGotoBank;
                    // The popup's Price shows the player's current balance in that currency, while
                    // ExchangePrice carries the price that could not be paid.
                    price = new VOPrice(0, Balance.Balance.GetBalance(_selectedPrice.Currency), _selectedPrice.Currency);

                    popupMessage = new ShowPopupMessage(
                        sender: this,
                        config: new NotificationConfig(
                            notificationPrefabType: typeof(StandardNotification),
                            buttons: new[]{
                                new NotificationButton(Loca.Get(buttonNameLocaKey), 
                                    onButtonClick)
                            },
                            notificationData: new StandardNotificationData(){
                                Title = title,
                                Content = message,
                                Icon = string.Empty,
                                Price = price,
                                ExchangePrice = exchangePrice,
                                ShowInForeignPark = true
                            }
                        )
                    );
                    break;
                // Same popup as the Balance case, but its button leads to OpenPaymentWindow
                // instead of the bank.
                case PaymentFailure.BalancePremium:
                    Logger.Log("[Payment:r]Insufficient premium balance!");
                    title = Loca.Get("purchase_error_balance_" + _selectedPrice.Currency.ToString().ToLower() + "_title");
                    message = Loca.Get("purchase_error_balance_" + _selectedPrice.Currency.ToString().ToLower() + "_text");
                    buttonNameLocaKey = "alert_button_payment_window";
                    exchangePrice = _selectedPrice;
                    price = new VOPrice(0, Balance.Balance.GetBalance(_selectedPrice.Currency), _selectedPrice.Currency);

                    popupMessage = new ShowPopupMessage(
                        sender: this,
                        config: new NotificationConfig(
                            notificationPrefabType: typeof(StandardNotification),
                            buttons: new[]{
                                new NotificationButton(Loca.Get(buttonNameLocaKey),
                                    OpenPaymentWindow)
                            },
                            notificationData: new StandardNotificationData(){
                                Title = title,
                                Content = message,
                                Icon = string.Empty,
                                Price = price,
                                ExchangePrice = exchangePrice,
                                ShowInForeignPark = true
                            }
                        )
                    );
                    break;
                case PaymentFailure.Level:
                    Logger.Log("[Payment:r]Level requirements not met!");
                    message = Loca.Get("purchase_fail_level");
                    break;
                // Covers every other reason, including NoPriceSelected and Invalid from validation
                // and reasons reported by the server.
                default:
                    Logger.Log("[Payment:r]Error occured: " + paymentFailure + "! Detail: " + detail);
                    if (detail != null && detail.Length > 0) {
                        message = detail;
                    }
                    break;
            }

            // The failure message is published before any popup, in every case.
            Bus.Publish(new PaymentFailMessage<TResponse>(this));

            // With no custom popup, a plain error is published with ShowPopupMessage as the type
            // argument.
            if(popupMessage == null){
                Bus.Publish<ShowPopupMessage>(new ShowErrorMessage(this, message, title));
            } else {
                Bus.Publish(popupMessage);
            }
        }

        /// <summary>
        /// Shows the bank window. It fetches the bus from the service locator instead of using Bus.
        /// </summary>
        private void OnGotoBank(INotification not) {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Show, WindowMode.RessourcesUsable));
        }
        /// <summary>
        /// Closes the shop and bank windows, then opens the payment controller.
        /// </summary>
        private void OpenPaymentWindow(INotification not) {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Close, WindowMode.FullyModal));
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new Navigate(this, typeof(BankWindow), NavigateAction.Close, WindowMode.FullyModal));
			PaymentController.Instance.Open();
        }

        /// <summary>
        /// Single landing point for server answers. It stores the response and takes the server
        /// balance when one is sent; a null balance keeps the local one. It also links the response
        /// back to this request before any hook or listener sees it.
        /// </summary>
        protected void OnPerformPurchaseResult(TResponse response){
            Response = response;

            if(response.Balance != null){
                Balance.Balance = response.Balance;
            }

            response.Request = this;

            // On success, the subclass hook runs first (the base version logs and calls
            // OnPurchasePerformed) and then PaymentSuccessMessage goes out. On failure, OnFail
            // runs and then OnPurchasePerformed, so that hook runs on both outcomes as long as
            // overrides call base.
            if(response.Result == PaymentResultIdent.Success){
                OnPerformPurchaseSuccess(response);
                Bus.Publish(new PaymentSuccessMessage<TResponse>(this, response));
            } else {
                OnFail(response.ErrorReason, response.Detail);
                OnPurchasePerformed();
            }
        }

        /// <summary>
        /// Mapped to Connection without detail, so the player sees the generic text and the error
        /// text goes only to the log.
        /// </summary>
        protected virtual void OnPerformPurchaseFault(WebError error){
            Logger.Log("[Payment:r]Purchase fault: " + error.message);
            OnFail(PaymentFailure.Connection);
            OnPurchasePerformed();
        }

        protected virtual void OnPerformPurchaseSuccess(TResponse response){
            Logger.Log("[Payment:r]Payment successful!");
            OnPurchasePerformed();
        }

        /// <summary>
        /// Empty hook that runs after every finished attempt, successful or not.
        /// </summary>
        protected virtual void OnPurchasePerformed(){
        }

        /// <summary>
        /// These overloads add one yes button, padded with three spaces on each side and wired to
        /// OnPopupConfirmation, so confirming starts PerformPurchase.
        /// </summary>
        protected void ShowConfirmationPopup(string title, string content, string icon){
            ShowConfirmationPopup(title, content, icon,
                new NotificationButton[]{
                        new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ",
                            OnPopupConfirmation)
                });
        }

        protected void ShowConfirmationPopup(string title, string content, ICard card, NotificationDelegate OnClose = null)
        {
            ShowConfirmationPopup(
                title:title,
                content:content,
                card:card,
                buttons: new[]{
                    new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ",
                        OnPopupConfirmation)
                },
                OnClose: OnClose
            );
        }

        /// <summary>
        /// The named arguments notificationButton and additionalData select the private overload
        /// below.
        /// </summary>
        protected void ShowConfirmationPopup(string title, string content, ICard card, List<PopupDisplayData> additionalData)
        {
            ShowConfirmationPopup(
                title: title,
                content: content,
                card: card,
                notificationButton: new[]{
                    new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ",
                        OnPopupConfirmation)
                },
                additionalData: additionalData
            );
        }

        /// <summary>
        /// The shown price is a clone of the selected price with its amount set to Price times
        /// _amount; for example, price 50 with amount 3 shows 150.
        /// </summary>
        protected virtual void ShowConfirmationPopup(string title, string content, string icon, NotificationButton[] buttons)
        {
            NotificationConfig config = new NotificationConfig(
                notificationPrefabType: typeof(StandardNotification),
                buttons: buttons,
                notificationData: new StandardNotificationData(){
                    ShowInForeignPark = true,
                    Title = title,
                    Content = content,
                    Icon = icon,
                    Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                    Priority = PopupPriority.PRIORITY_USER_INTERACTION
                }
            );

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        protected virtual void ShowConfirmationPopup(string title, string content, ICard card, NotificationButton[] buttons, NotificationDelegate OnClose = null)
        {
            NotificationConfig config = new NotificationConfig(
                notificationPrefabType: typeof(StandardNotification),
                buttons: buttons,
                notificationData: new StandardNotificationData(){
                    ShowInForeignPark = true,
                    Title = title,
                    Content = content,
                    Card = card,
                    Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                    Priority = PopupPriority.PRIORITY_USER_INTERACTION,
                    OnClose = OnClose
                }
            );

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        /// <summary>
        /// ExchangeMoneyRequest uses this overload to pass the default-currency amount the player
        /// receives.
        /// </summary>
        protected virtual void ShowConfirmationPopup(string title, string content, string icon, NotificationButton[] buttons, IPrice exchangePrice){
            NotificationConfig config = new NotificationConfig(
                notificationPrefabType: typeof(StandardNotification),
                buttons: buttons,
                notificationData: new StandardNotificationData(){
                    ShowInForeignPark = true,
                    Title = title,
                    Content = content,
                    Icon = icon,
                    Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                    ExchangePrice = exchangePrice,
                    Priority = PopupPriority.PRIORITY_USER_INTERACTION
                }
            );

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        protected void ShowConfirmationPopup(string title, string content, string icon, IPrice exchangePrice){
            ShowConfirmationPopup(title, content, icon,
                new NotificationButton[]{
                        new NotificationButton("   " + Loca.Get("alert_button_yes") + "   ",
                            OnPopupConfirmation)
                }, exchangePrice);
        }

        private void ShowConfirmationPopup(string title, string content, ICard card, NotificationButton[] notificationButton, List<PopupDisplayData> additionalData)
        {
            NotificationConfig config = new NotificationConfig(
                notificationPrefabType: typeof(StandardNotification),
                buttons: notificationButton,
                notificationData: new StandardNotificationData(){
                    ShowInForeignPark = true,
                    Title = title,
                    Content = content,
                    Card = card,
                    Price = _selectedPrice.Clone().SetPrice(_selectedPrice.Price * _amount),
                    AdditionalData = additionalData,
                    Priority = PopupPriority.PRIORITY_USER_INTERACTION
                }
            );

            Bus.Publish(new ShowPopupMessage(this, config));
        }

        protected virtual void OnPopupConfirmation(INotification notification)
        {
            PerformPurchase();
        }

        /// <summary>
        /// Cancel only publishes PaymentCanceledMessage; no purchase is made.
        /// </summary>
        protected virtual void OnPopupCancel(INotification notification)
        {
            Bus.Publish(new PaymentCanceledMessage(this));
        }

        /// <summary>
        /// The price argument is not read, so these overloads behave like the one-argument forms.
        /// </summary>
        protected virtual void OnPopupConfirmation(INotification notification, IPrice price)
        {
            PerformPurchase();
        }

        protected virtual void OnPopupCancel(INotification notification, IPrice price)
        {
            Bus.Publish(new PaymentCanceledMessage(this));
        }

        /// <summary>
        /// Implementations start the service call and pass OnPerformPurchaseResult and
        /// OnPerformPurchaseFault as callbacks, so answers reach the shared handling.
        /// </summary>
        protected abstract void PerformPurchase();
    }
}
