/*
 * Employee template as loaded from data. It holds quality, duration in days, and flat price fields
 * that the Price property bundles into one VOPrice.
 */
using GalsaNia.Quatatia.Payment;


namespace GalsaNia.Quatatia.Modules.Employees
{
    public class VOEmployeeTemplate : IEmployeeTemplate
    {
        public VOEmployeeTemplate() { }

		public int Id { get; set; }

		public string Name { get; set; }

		public EmployeeQuality Quality { get; set; }

		public float Duration { get; set; }


		public float Power { get; set; }

        public int price_id { get; set; }
        public Currency Currency { get; set; }
        public int price { get; set; }
        public int level { get; set; }
        public int normalized { get; set; }

        private VOPrice _price;
        public IPrice Price {
            get {
                // Built on first read and cached. Later changes to the price fields are not
                // reflected.
                if (_price == null) {
                    this._price = new VOPrice(this.price_id, this.price, this.Currency, this.level, this.normalized, string.Empty);
                }
                return _price; 
            }
        }

        public float DurationSeconds {
            // Duration counts days. Example: 1.5 gives 1.5 × 86400 = 129600 seconds.
            get { return Duration * 60 * 60 * 24; }
        }
    }
}
