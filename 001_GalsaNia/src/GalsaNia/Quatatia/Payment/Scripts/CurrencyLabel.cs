/*
 * Shows up to two amounts, each with a currency icon. The write-only Price and SecondPrice setters
 * format the amount into their text field and switch between the default and premium icons.
 * BalanceWidget fills both slots from balance events.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Scripts;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Payment.Scripts
{
    public class CurrencyLabel : MonoBehaviour {
        /// <summary>
        /// Value and SecondValue are written without checks, so they must be assigned; the icon
        /// objects may be left empty.
        /// </summary>
        public Text Value;
        public GameObject IconDefault;
        public GameObject IconPremium;

        public Text SecondValue;
        public GameObject SecondIconDefault;
        public GameObject SecondIconPremium;

        public IPrice Price{
            set{
                Value.text = StringUtils.FormatNumber(value.Price);
                // Only Currency.Default shows the default icon; any other currency shows the
                // premium icon.
                if (value.Currency == Currency.Default) {
                    if(IconDefault != null){
                        IconDefault.SetActive(true);
                    }
                    if (IconPremium != null) {
                        IconPremium.SetActive(false);
                    }
                } else {
                    if (IconDefault != null) {
                        IconDefault.SetActive(false);
                    }
                    if (IconPremium != null) {
                        IconPremium.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as Price, applied to the second set of fields, so a change to one setter
        /// needs the same change in the other.
        /// </summary>
        public IPrice SecondPrice
        {
            set
            {
                SecondValue.text = StringUtils.FormatNumber(value.Price);
                if (value.Currency == Currency.Default)
                {
                    if (SecondIconDefault != null)
                    {
                        SecondIconDefault.SetActive(true);
                    }
                    if (SecondIconPremium != null)
                    {
                        SecondIconPremium.SetActive(false);
                    }
                }
                else
                {
                    if (SecondIconDefault != null)
                    {
                        SecondIconDefault.SetActive(false);
                    }
                    if (SecondIconPremium != null)
                    {
                        SecondIconPremium.SetActive(true);
                    }
                }
            }
        }
    }
}
