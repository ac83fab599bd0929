/*
 * Keeps per-currency amounts in a dictionary in two forms: BalanceChange for deltas read from
 * JSON, and Balance for current holdings. Both constructors seed the Default and Premium
 * currencies. Any other currency is absent until it is written, and reading it logs an error and
 * yields 0. Balance can also check whether a price is affordable and, on a shortfall, publish a
 * popup whose button navigates to the bank window.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Payment
{
	public class BalanceChange : IBalanceChange
	{
		private Dictionary<Currency, int> _balances = null;

		public BalanceChange() : this(0,0) { }
		
		public BalanceChange(int balanceDefault, int balancePremium)
		{
			_balances = new Dictionary<Currency, int>();
			UpdateBalanceChange(Currency.Default, balanceDefault);
			UpdateBalanceChange(Currency.Premium, balancePremium);
		}

		public int BalanceDefault
		{
			get { return GetBalanceChange(Currency.Default); }
			set { UpdateBalanceChange(Currency.Default, value);}
		}

        /// <summary>
        /// balance_change and balance_money_change are write-only aliases for the Default change;
        /// if a payload carries both, whichever the deserializer sets last wins.
        /// </summary>
        [JsonProperty("balance_change")]
        public int balance_change
        {
            set { BalanceDefault = value;}
        }

        [JsonProperty("balance_money_change")]
        public int balance_money_change
        {
            set { BalanceDefault = value; }
        }

        [JsonProperty("balance_premium_change")]
		public int BalancePremium
		{
			get { return GetBalanceChange(Currency.Premium); }
			set { UpdateBalanceChange(Currency.Premium, value); }
		}

		public int GetBalanceChange(Currency currency)
		{
			if(_balances.Keys.Contains(currency))
			{
				return _balances[currency];
			}
			Logger.Log("[Payment:r]No balance for currency available: "+currency, LogLevel.Error);
			return 0;
		}

		/// <summary>
		/// Adds the currency on its first write and overwrites it afterwards, so a duplicate key is
		/// never added.
		/// </summary>
		public void UpdateBalanceChange(Currency currency, int newAmount)
		{
			if(!_balances.Keys.Contains(currency))
			{
				_balances.Add(currency, newAmount);
			} else {
				_balances[currency] = newAmount;
			}
		}

		/// <summary>
		/// One "currency: amount" line per stored currency, each ending in a newline.
		/// </summary>
		public override string ToString()
		{
			string result = string.Empty;
			foreach (Currency currency in _balances.Keys)
			{
				result += currency + ": " + _balances[currency] + "\n";
			}
			return result;
		}
	}

	public class Balance : IBalance
	{
		private Dictionary<Currency, int> _balances = null;

		public Balance() : this(0,0) { }
		
		public Balance(int balanceDefault, int balancePremium)
		{
			_balances = new Dictionary<Currency, int>();
			UpdateBalance(Currency.Default, balanceDefault);
			UpdateBalance(Currency.Premium, balancePremium);
		}

		[JsonProperty("balance")]
		public int BalanceDefault
		{
			get { return GetBalance(Currency.Default); }
			set { UpdateBalance(Currency.Default, value);}
		}

		[JsonProperty("balance_premium")]
		public int BalancePremium
		{
			get { return GetBalance(Currency.Premium); }
			set { UpdateBalance(Currency.Premium, value); }
		}

		public int GetBalance(Currency currency)
		{
			if(_balances.Keys.Contains(currency))
			{
				return _balances[currency];
			}
			Logger.Log("[Payment:r]No balance for currency available: "+currency, LogLevel.Error);
			return 0;
		}

		/// <summary>
		/// Equality counts as enough: a balance of 100 covers a price of 100. A currency with no
		/// stored entry counts as 0.
		/// </summary>
		public bool IsSufficient(Currency currency, int amount)
		{
			int balance = GetBalance(currency);
			
			if(balance >= amount)
			{
				return true;
			}
			return false;
		}

		public bool IsSufficient(IPrice price)
		{
			return IsSufficient(price.Currency, price.Price);
		}

		public void UpdateBalance(Currency currency, int newAmount)
		{
			if(!_balances.Keys.Contains(currency))
			{
				_balances.Add(currency, newAmount);
			} else {
				_balances[currency] = newAmount;
			}
		}

		public override string ToString()
		{
			string result = string.Empty;
			foreach (Currency currency in _balances.Keys)
			{
				result += currency + ": " + _balances[currency] + "\n";
			}
			return result;
		}

		public bool IsSufficientCheckWithPopup(Currency currency, int amount)
		{
			return IsSufficientCheckWithPopup(new SimplePrice(amount, currency));
		}

		/// <summary>
		/// Publishes the popup and returns false at once, without waiting for the player's choice.
		/// The localization keys are built from the lowercased currency name, so Premium gives
		/// purchase_error_balance_premium_title, while the icon is the premium one for every
		/// currency.
		/// </summary>
		public bool IsSufficientCheckWithPopup(IPrice price)
		{
			if(IsSufficient(price)) return true;

			var config = new NotificationConfig
				(
					typeof(StandardNotification),
					new NotificationButton[]
					{
						new NotificationButton(Loca.Get("alert_button_bank"), OnToBank, true)

					},
					new StandardNotificationData() {
						Title = Loca.Get("purchase_error_balance_" + price.Currency.ToString().ToLower() + "_title"),
						Content = Loca.Get("purchase_error_balance_" + price.Currency.ToString().ToLower() + "_text"),
						Icon = "icon_currency_premium"
					}
				);
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowPopupMessage(this, config));

			return false;
		}

		/// <summary>
		/// Button callback that publishes a Navigate message to show the bank window in
		/// RessourcesUsable mode.
		/// </summary>
		private void OnToBank(INotification notification)
		{
			ServiceLocator.Instance.GetService<IMessageBus>().Publish(
				new Navigate(this, typeof(Modules.Windows.BankWindow), NavigateAction.Show,
				WindowMode.RessourcesUsable)
			);	
		}
	}
}
