namespace Galsania.Quatatia.Modules.Merchant
{
	/// <summary>
	/// MayFulfill needs full amounts, HasSomeProducts only some stock, so the latter can be true
	/// while MayFulfill is false.
	/// </summary>
	public interface IMerchantTaskSlot
	{
		/// <summary>
		/// Checks if all needed products (CurrentTask.AmountNeeded > 0) are currently available in sufficient quantity.
		/// </summary>
		/// <returns><c>true</c>, if fulfill was mayed, <c>false</c> otherwise.</returns>
		bool MayFulfill();

		/// <summary>
		/// Checks if all needed products (CurrentTask.AmountNeeded > 0) are have any product amount.
		/// </summary>
		/// <returns><c>true</c>, if fulfill was mayed, <c>false</c> otherwise.</returns>
		bool HasSomeProducts();
	}
}
