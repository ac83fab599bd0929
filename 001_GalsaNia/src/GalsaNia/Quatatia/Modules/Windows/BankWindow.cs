/*
 * Lets the player exchange premium currency for default currency. The amount comes from the arrow
 * buttons or typed input; CalcMoney clamps it to the premium balance and shows the converted value
 * using the premium_to_dollar_factor constant. Exchange sends a payment request carrying a
 * bonus-adjusted benefit and keeps the balance as it stands afterwards. When the matching success
 * message arrives, OnMoneyExchanged compares that kept balance with the response to report how
 * much was spent and received in a popup.
 */
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using System;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Windows
{
    public class BankWindow : BaseWindow
    {
        public const String EXCHANGE = "exchange";

        public Text ExchangeLabel;
        public Button ExchangeButton;
        public Button IncreaseButton;
        public Button DecreaseButton;
        public InputField Input;

        private IPaymentManager _paymentManager;
        private IBalanceProvider _balanceProvider;
        /// <summary>
        /// The premium amount currently selected; reset to 0 on Init and after every exchange.
        /// </summary>
        private int _exchangePremium = 0;
        private IGameConstants _gameConstants;
        private float _premiumToDollarFactor;

        /// <summary>
        /// Set in Exchange and read by OnMoneyExchanged to compute the differences shown in the
        /// popup.
        /// </summary>
        private IBalance _oldBalance;

        public override void OnAwake()
        {
            base.OnAwake();
            // Exchange stays disabled until CalcMoney sees a positive amount.
            ExchangeButton.enabled = false;
        }

        protected override void registerServices()
        {
            base.registerServices();

            _paymentManager = _serviceLocator.GetService<IPaymentManager>();
            _balanceProvider = _serviceLocator.GetService<IBalanceProvider>();
            _gameConstants = _serviceLocator.GetService<IGameConstants>();
        }

        protected override void Init()
        {
            base.Init();

            _premiumToDollarFactor = _gameConstants.GetNumber("premium_to_dollar_factor");
            Input.text = "0";
            ExchangeLabel.text = "0";
            _exchangePremium = 0;
            UpdateArrows();

            AddSubscribtionForCleanup(
                _bus.Subscribe<PaymentSuccessMessage<ExchangeMoneyResponse>>(OnMoneyExchanged));
        }

        /// <summary>
        /// Does not clamp by itself; UpdateArrows disables the increase button once the amount
        /// reaches the premium balance.
        /// </summary>
        public void IncreaseMoney()
        {
            _exchangePremium++;
            Input.text = _exchangePremium.ToString();
            UpdateArrows();
        }

        public void DecreaseMoney()
        {
            _exchangePremium--;
            Input.text = _exchangePremium.ToString();
            UpdateArrows();
        }

        /// <summary>
        /// Empty input is treated as "0", and TryParse leaves 0 on unparsable text. For example,
        /// with a balance of 30 and input "45", the amount is clamped to 30 and the field is
        /// rewritten; with a factor of 100 the label then reads 3000.
        /// </summary>
        public void CalcMoney()
        {
            string premium = Input.text;
            if (premium == String.Empty)
            {
                premium = "0";
            }
            Int32.TryParse(premium, out _exchangePremium);
            if (_exchangePremium > _balanceProvider.Balance.GetBalance(Currency.Premium))
            {
                _exchangePremium = _balanceProvider.Balance.GetBalance(Currency.Premium);
                Input.text = _exchangePremium.ToString();
            }
            else if (_exchangePremium > 0)
            {
                Input.text = _exchangePremium.ToString();
            }
            if (_exchangePremium < 0)
            {
                _exchangePremium = 0;
            }
            ExchangeLabel.text = (_exchangePremium * _premiumToDollarFactor).ToString();
            ExchangeButton.enabled = _exchangePremium > 0;
        }

        /// <summary>
        /// Clears a lone "0" so the player's typing replaces it instead of appending to it.
        /// </summary>
        public void OnInputClicked()
        {
            if (Input.text == "0")
            {
                Input.text = String.Empty;
            }
        }

        /// <summary>
        /// Uses the amount passed in rather than _exchangePremium, then resets the selection and
        /// arrows.
        /// </summary>
        public void Exchange(int amount)
        {
            IPrice price = _paymentManager.GetBuyOption(EXCHANGE);
            ExchangeMoneyRequest request = new ExchangeMoneyRequest(price, amount, _paymentManager.PaymentService, CalcBenefit(amount));
            _paymentManager.ExecuteRequest(request);
            _exchangePremium = 0;
            Input.text = "0";
            UpdateArrows();
            _oldBalance = _balanceProvider.Balance;
        }

        /// <summary>
        /// A bonus applies only to the exact amounts 50, 100, 500 and 1000. For example, 100
        /// premium at a factor of 10 gives 1000 plus 10% = 1100, while 99 gets no bonus. The cast
        /// truncates any fraction.
        /// </summary>
        private int CalcBenefit(int amount)
        {
            float homeWorldMoney = amount * _premiumToDollarFactor;
            if (amount == 50)
            {
                homeWorldMoney = homeWorldMoney + 0.05f * homeWorldMoney;
            }
            else if (amount == 100)
            {
                homeWorldMoney = homeWorldMoney + 0.10f * homeWorldMoney;
            }
            else if (amount == 500)
            {
                homeWorldMoney = homeWorldMoney + 0.15f * homeWorldMoney;
            }
            else if (amount == 1000)
            {
                homeWorldMoney = homeWorldMoney + 0.25f * homeWorldMoney;
            }
            return (int)homeWorldMoney;
        }

        public void CallGoldShop()
        {
            
        }

        private void UpdateArrows()
        {
            // Increasing is allowed only while the selection is below the current premium balance.
            IncreaseButton.enabled = _exchangePremium < _balanceProvider.Balance.GetBalance(Currency.Premium);
            DecreaseButton.enabled = _exchangePremium > 0;
        }

        public void BuyPremium()
        {
            // Closes this window through the bus before the payment controller opens.
            _bus.Publish(
                                new Navigate
                                (
                                    this,
                                    GetType(),
                                    NavigateAction.Close,
                                    WindowMode.FullyModal,
                                    null,
									true
                                )
                            );
			PaymentController.Instance.Open();
        }

        private void OnMoneyExchanged(PaymentSuccessMessage<ExchangeMoneyResponse> message)
        {

            // Premium spent is the old balance minus the new one; default currency received is the
            // new balance minus the old one.
            int amountExchanged = _oldBalance.GetBalance(Currency.Premium) -
                                  message.Response.Balance.BalancePremium;
            int amountReceived = message.Response.Balance.BalanceDefault -
                                  _oldBalance.GetBalance(Currency.Default);

            var config = new NotificationConfig(
                typeof(StandardNotification),
                new NotificationButton[] { new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", null, true, null, "button_ok") },
                new StandardNotificationData()
                {
                    ShowInForeignPark = true,
                    Title = Loca.Get("level_up_popup_money"),
                    Content = Loca.Get("system_notification_premium_exchanged_content", "premium", amountExchanged + "", "normal", amountReceived + ""),
                    Priority = PopupPriority.PRIORITY_USER_INTERACTION,
                    Icon = "icon_trade"
                }
            );
            
            GalsaNia.Core.Service.ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, config));
        }
    }
}
