/*
 * A price made of only an amount and a currency; Price, Currency and MinLevel are the only members
 * that hold values. Id, SellPrice and Normalized read 0 and Identifier reads empty, and setting
 * any of them throws NotSupportedException. Clone, SetPrice and reading Benefit throw the same
 * exception.
 */
namespace GalsaNia.Quatatia.Payment
{
    using System;

    public class SimplePrice : IPrice
    {
        public SimplePrice(int price, Currency currency)
        {
            this.Price = price;
            this.Currency = currency;
        }

        public int Price { get; set; }
        public Currency Currency { get; set; }
        public int MinLevel { get; set; }
        public bool IsIdProvided { get { return false; } }

        public int Id
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int SellPrice
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string Identifier
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public string GetCurrencyLocaKey()
        {
            // Prefixed, lowercased currency name: Currency.Premium gives currency_premium.
            return "currency_" + this.Currency.ToString().ToLower();
        }

        public IPrice Clone()
        {
            throw new NotSupportedException();
        }

        public IPrice SetPrice(int price)
        {
            throw new NotSupportedException();
        }

        public int Benefit
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public int Normalized
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public void Add(IPrice price)
        {
            // Adds the other price's raw Price and ignores both currencies: 5 plus a price of 3
            // gives 8.
            Price += price.Price;
        }
    }
}
