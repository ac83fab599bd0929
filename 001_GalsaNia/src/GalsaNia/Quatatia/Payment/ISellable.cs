namespace Galsania.Quatatia.Payment
{
	using GalsaNia.Quatatia.Payment;

	public interface ISellable
	{
		/// <summary>
		/// IPrice lives in GalsaNia.Upgame.Payment, which differs from this namespace only by case.
		/// </summary>
		IPrice GetDirectSellPrice ();
	}
}
