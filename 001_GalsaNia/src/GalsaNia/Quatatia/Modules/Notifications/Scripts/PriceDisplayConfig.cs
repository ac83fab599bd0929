/*
 * Shows up to two prices, each with a money or premium icon and a formatted number. Visibility
 * combines an external flag set through SetActive with an internal flag set by the price setters,
 * and the object is shown only when both are true. The second price depends on the first, so Price
 * should be assigned before Price_2.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Payment;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PriceDisplayConfig : MonoBehaviour
    {
        public Image MoneyIcon;
        public Image PremiumIcon;

        public Image MoneyIcon_2;
        public Image PremiumIcon_2;

        public Text PriceLabel;
        public Text PriceLabel_2;

        private IPrice _price;
        private IPrice _price_2;

        /// <summary>
        /// Both flags start true. Example: after Price = null sets internal false, SetActive(true)
        /// still leaves the object hidden until a non-null Price arrives.
        /// </summary>
        private bool _externalActive = true;
        private bool _internalActive = true;

        public void SetActive(bool value)
        {
            _externalActive = value;
            gameObject.SetActive(_internalActive && _externalActive);
        }

        private void SetInternalActive(bool value)
        {
            _internalActive = value;
            gameObject.SetActive(_internalActive && _externalActive);
        }

        public IPrice Price
        {
            get { return _price; }
            set
            {
                _price = value;
                if (_price != null)
                {
                    SetInternalActive(true);
                    // Default currency shows the money icon; every other currency shows the
                    // premium icon.
                    if (_price.Currency == Currency.Default)
                    {
                        if (PremiumIcon != null)
                        {
                            PremiumIcon.gameObject.SetActive(false);
                        }

                        if (MoneyIcon != null)
                        {
                            MoneyIcon.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (PremiumIcon != null)
                        {
                            PremiumIcon.gameObject.SetActive(true);
                        }

                        if (MoneyIcon != null)
                        {
                            MoneyIcon.gameObject.SetActive(false);
                        }
                    }

                    // PriceLabel is not null-checked, unlike the icons.
                    PriceLabel.text = Display(_price);
                }
                else
                {
                    SetInternalActive(false);
                }
            }
        }

        public IPrice Price_2
        {
            get { return _price_2; }
            set
            {
                _price_2 = value;
                // Needs both prices. Setting Price_2 while Price is null hides the whole display,
                // including the first price.
                if (_price != null && _price_2 != null)
                {
                    SetInternalActive(true);
                    if (_price_2.Currency == Currency.Default)
                    {
                        if (PremiumIcon_2 != null)
                        {
                            PremiumIcon_2.gameObject.SetActive(false);
                        }

                        if (MoneyIcon_2 != null)
                        {
                            MoneyIcon_2.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (PremiumIcon_2 != null)
                        {
                            PremiumIcon_2.gameObject.SetActive(true);
                        }

                        if (MoneyIcon_2 != null)
                        {
                            MoneyIcon_2.gameObject.SetActive(false);
                        }
                    }

                    PriceLabel_2.text = Display(_price_2);
                }
                else
                {
                    SetInternalActive(false);
                }
            }
        }

        private string Display(IPrice price)
        {
            // Formats only the amount; the currency is shown by the icons.
            return StringUtils.FormatNumber(price.Price);
        }
    }
}
